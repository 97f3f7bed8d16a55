using System;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("host: start");
            return 0;
        }
    }
}
