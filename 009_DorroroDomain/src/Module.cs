namespace Dorroro.Domain
{
    using Dorroro.Domain.Base;
    using Dorroro.Domain.Interfaces;
    using Velteza.Scanner.Domain.Interfaces;

    public class Module : NotifyPropertyChanged, IModule
    {
    }
}
