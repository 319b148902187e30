// Stand-in for the phone platform: a console that starts the app and takes one command a line:
// tap X, type X text, answer X, back, quit.
using SOLNONEX.Firearm.PhoneHost;

var phone = Phone.Start();
Console.Write(phone.Screen());
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    if (line.Trim().Length == 0)
        continue;
    Console.WriteLine("> " + line.Trim());
    try
    {
        Console.Write(phone.Command(line));
    }
    catch (Exception e)
    {
        Console.WriteLine("error: " + e.Message);
        Console.Write(phone.Screen());
    }
}
