using System.Windows;
using System.Windows.Controls;

namespace IxraVan
{
    // The client module holds these views but only activates them or keeps their type.

    public class SelectShare : Window
    {
    }

    public class GeolocationPermissionWindow : Window
    {
    }

    public class About : Window
    {
    }

    public class ZenrefenHome : Window
    {
    }

    public class FindOnPageControl : UserControl
    {
    }

    public class Geolocation
    {
    }
}
