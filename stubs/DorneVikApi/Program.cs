// Stand-in for the DorneVik backend server, which can't be had here: starts the in-memory API
// (ApiServer) on the address given by --urls, for example --urls http://127.0.0.1:5080.
using DorneVikApi;

ApiServer.Create(args, new ApiStore(Path.Combine(AppContext.BaseDirectory, "Data"))).Run();
