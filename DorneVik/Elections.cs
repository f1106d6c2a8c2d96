using DorneVik.Views;
namespace DorneVik
{
}
