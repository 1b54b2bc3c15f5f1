// The Phone: runs the app on the device stand-in. It prints each screen, once, as the app or a command leads to it;
// it reads commands from standard input, one a line: tap NAME-or-TEXT, type NAME TEXT, item LISTNAME N, back,
// quit. What the app writes to the console goes to the device log (logcat), a file named by BELLENO_LOG, except the
// device's own lines ("[device] ...": a link opened, a call, a share), which show on the screen.
using System;
using System.IO;
using System.Threading;
using Phone;

var screen = Console.Out;
var logcat = new StreamWriter(Environment.GetEnvironmentVariable("BELLENO_LOG") ?? Path.Combine(Path.GetTempPath(), "belleno-logcat.txt")) { AutoFlush = true };
Console.SetOut(new DeviceConsole(screen, logcat));
Console.SetError(logcat);

var phone = new PhoneDevice();
phone.Start();
phone.WaitIdle();
var last = "";
// Prints the screen if it changed since it was last printed, by the printer thread (what the app shows by itself)
// or by the command loop (the first screen, the one a command waited for and the one it led to).
void Print()
{
    lock (phone)
    {
        var text = phone.Screen();
        if (text != last)
            screen.WriteLine(last = text);
    }
}
Print();
var printer = new Thread(() =>
{
    while (true)
    {
        phone.WaitIdle(int.MaxValue);
        Print();
        Thread.Sleep(100);
    }
}) { IsBackground = true };
printer.Start();

string line;
while ((line = Console.ReadLine()) != null)
{
    // A name with spaces (a placeholder) is written in quotes: type "Seu e-mail" ana@example.com
    var quoted = System.Text.RegularExpressions.Regex.Match(line.Trim(), "^(\\w+) \"([^\"]*)\" ?(.*)$");
    var parts = quoted.Success ? new[] { quoted.Groups[1].Value, quoted.Groups[2].Value, quoted.Groups[3].Value } : line.Trim().Split(' ', 3);
    try
    {
        // A command waits (up to 30 s) for what it names to show, as a person waits for the screen.
        if (parts.Length > 1 && parts[0] is "tap" or "type" or "item")
        {
            phone.WaitFor(parts[0] == "tap" ? line.Trim().Substring(4) : parts[1]);
            Print();
        }
        switch (parts[0])
        {
            case "tap": phone.Tap(line.Trim().Substring(4)); break;
            case "type": phone.Type(parts[1], parts.Length > 2 ? parts[2] : ""); break;
            case "item": phone.Item(parts[1], int.Parse(parts[2])); break;
            case "back": phone.Back(); break;
            case "quit": phone.Quit(); return;
            case "": break;
            default: screen.WriteLine("commands: tap NAME-or-TEXT | type NAME TEXT | item LISTNAME N | back | quit"); break;
        }
    }
    catch (Exception e)
    {
        screen.WriteLine($"! {e.InnerException?.Message ?? e.Message}");
    }
    // The screen a command led to has settled when it stays the same for 1.5 s (a list may wait before it loads).
    for (string was = null, now; phone.WaitIdle() && was != (now = phone.Screen()); was = now)
        Thread.Sleep(1500);
    Print();
}
phone.Quit();

// Sends whole lines to the screen or to the log.
class DeviceConsole(TextWriter screen, TextWriter logcat) : TextWriter
{
    readonly System.Text.StringBuilder _line = new System.Text.StringBuilder();

    public override System.Text.Encoding Encoding => System.Text.Encoding.UTF8;

    public override void Write(char value)
    {
        lock (_line)
        {
            if (value != '\n')
            {
                _line.Append(value);
                return;
            }
            var text = _line.ToString().TrimEnd('\r');
            _line.Clear();
            // The app's exception log is written without a line end: a device line may follow it.
            var device = text.IndexOf("[device]");
            if (device > 0)
            {
                logcat.WriteLine(text.Substring(0, device));
                text = text.Substring(device);
            }
            (text.StartsWith("[device]") ? screen : logcat).WriteLine(text);
        }
    }
}
