// The stand-in phone's console: boots, prints the screen, then reads one command a line from standard input.
using System;

namespace Phone
{
    public static class Program
    {
        public static void Main()
        {
            var phone = new Phone();
            phone.Boot();
            Console.Write(phone.Screen());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                var error = phone.Do(line);
                if (error != null) Console.WriteLine("? " + error);
                Console.WriteLine("----");
                Console.Write(phone.Screen());
            }
        }
    }
}
