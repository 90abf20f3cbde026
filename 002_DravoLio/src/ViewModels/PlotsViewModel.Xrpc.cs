namespace DravoLio.ViewModels
{
}
