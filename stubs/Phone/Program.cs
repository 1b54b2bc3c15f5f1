// The Phone: runs the app on the device stand-in. Whenever the app is idle it prints the screen if it changed;
// it reads commands from standard input, one a line: tap NAME-or-TEXT, type NAME TEXT, item LISTNAME N, back,
// quit.
using System;
using System.Threading;
using Phone;

var phone = new PhoneDevice();
phone.Start();
var last = "";
var printer = new Thread(() =>
{
    while (true)
    {
        phone.WaitIdle(int.MaxValue);
        var screen = phone.Screen();
        if (screen != last)
        {
            Console.WriteLine(screen);
            last = screen;
        }
        Thread.Sleep(100);
    }
}) { IsBackground = true };
printer.Start();

string line;
while ((line = Console.ReadLine()) != null)
{
    var parts = line.Trim().Split(' ', 3);
    try
    {
        switch (parts[0])
        {
            case "tap": phone.Tap(line.Trim().Substring(4)); break;
            case "type": phone.Type(parts[1], parts.Length > 2 ? parts[2] : ""); break;
            case "item": phone.Item(parts[1], int.Parse(parts[2])); break;
            case "back": phone.Back(); break;
            case "quit": phone.Quit(); return;
            case "": break;
            default: Console.WriteLine("commands: tap NAME-or-TEXT | type NAME TEXT | item LISTNAME N | back | quit"); break;
        }
    }
    catch (Exception e)
    {
        Console.WriteLine($"! {e.Message}");
    }
    phone.WaitIdle();
}
phone.Quit();
