// Stand-in for Caliburn.Micro, written for this project (the original package is not served here).
// Maps the Caliburn XAML namespace so views can use xmlns:cal="http://www.caliburnproject.org".
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.caliburnproject.org", "Caliburn.Micro")]
[assembly: XmlnsPrefix("http://www.caliburnproject.org", "cal")]
