// Stand-in for the phone: it does the host's part and no more. It starts the app through
// MauiProgram.CreateMauiApp(), gives MAUI the phone's services, raises the life-cycle events, reads
// typed commands and prints the screen, its toasts and its dialogs; its browser runs WebView pages.
//
// Start: dotnet run --project stubs/Phone -- --data FOLDER [--server URL] [--position LAT,LON]
// Commands: show | type NAME TEXT | click NAME | tap NAME | select NAME INDEX | toggle NAME |
//           date NAME yyyy-mm-dd | link NAME URL | back | sleep | resume | wait SECONDS |
//           answer TEXT | quit
// NAME is an element's x:Name, or an unnamed element's type or a button's text (the rest of the
// line for click and tap), optionally inside a named PARENT/ and as the Nth with #N.
using System.Globalization;
using Phone;

string Option(string Name, string Default)
{
    int lIndex = Array.IndexOf(args, Name);
    return lIndex >= 0 && lIndex + 1 < args.Length ? args[lIndex + 1] : Default;
}

string[] lPosition = Option("--position", "51.5007,-0.1246").Split(',');
Host lHost = Host.Start(Option("--data", Path.Combine(Path.GetTempPath(), "phone")), Option("--server", null),
    double.Parse(lPosition[0], CultureInfo.InvariantCulture), double.Parse(lPosition[1], CultureInfo.InvariantCulture));

string lLine;
while ((lLine = Console.ReadLine()) != null)
{
    string[] lWords = lLine.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
    if (lWords.Length == 0)
        continue;
    string Rest(int From) => string.Join(' ', lWords.Skip(From));
    try
    {
        switch (lWords[0])
        {
            case "show": Console.Write(lHost.Show()); break;
            case "type": lHost.Type(lWords[1], Rest(2)); break;
            case "click": lHost.Click(Rest(1)); break;
            case "tap": lHost.Tap(Rest(1)); break;
            case "select": lHost.Select(lWords[1], int.Parse(lWords[2])); break;
            case "toggle": lHost.Toggle(lWords[1]); break;
            case "date": lHost.PickDate(lWords[1], DateTime.ParseExact(lWords[2], "yyyy-MM-dd", CultureInfo.InvariantCulture)); break;
            case "link": lHost.Link(lWords[1], lWords[2]); break;
            case "back": lHost.Back(); break;
            case "sleep": lHost.Sleep(); break;
            case "resume": lHost.Resume(); break;
            case "wait": lHost.Settle(double.Parse(lWords[1], CultureInfo.InvariantCulture)); break;
            case "answer": lHost.Answer(Rest(1)); break;
            case "quit": return;
            default: Console.WriteLine($"[phone] unknown command {lWords[0]}"); break;
        }
    }
    catch (Exception ex)
    {
        Console.WriteLine($"[phone] {ex.Message}");
    }
}
