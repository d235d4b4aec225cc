/*
 * Runs a thread-pool task that builds a list from a count and prints Done, while the main thread
 * prompts and waits for Enter.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

namespace HandlingExceptionsUsingTryCatch
{
    class Program
    {
        static void Main(string[] args)
        {
            var task = Task<List<int>>.Factory.StartNew((stateObj) =>
            {
                var items = new List<int>();
                // The state object 200 is cast to int here, so the list holds 0 through 199.
                for (var i = 0;i < (int)stateObj; i++)
                {
                    items.Add(i);
                }

                Thread.Sleep(4000);
                Console.WriteLine("Done");
                return items;

            },200);

            
            Console.WriteLine("All done, press Enter to Quit");
            // Main never waits on the task, so pressing Enter within four seconds ends the process
            // before Done prints.
            Console.ReadLine();
        }
    }
}
