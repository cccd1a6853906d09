using System.Windows;

namespace SharkClock32
{
    public partial class App : Application
    {
    }
}
