// Stand-in for the AnotherFileBrowser Windows file dialog: a console prompt that reads one path; an empty line is nothing chosen.
namespace AnotherFileBrowser.Windows
{
    public class BrowserProperties
    {
        public string filter;
        public int filterIndex;
    }

    public class FileBrowser
    {
        public void OpenFileBrowser(BrowserProperties browserProperties, Action<string> filepath)
        {
            Console.WriteLine($"Choose a file ({browserProperties.filter}):");
            filepath(Console.ReadLine());
        }
    }
}
