using DorneVik.LocalizationResources;
using DorneVik.Views;
namespace DorneVik
{
}
