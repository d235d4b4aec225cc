/*
 * Times the same work done two ways: 64 dedicated threads, then 64 thread-pool tasks, each writing
 * ten console lines and then setting its own ManualResetEventSlim. The main thread blocks on all
 * 64 events to end each round, resets them between rounds, and prints both elapsed times.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;

namespace ThreadsVersusTasks
{
    class Program
    {
        static void Main(string[] args)
        {
            Stopwatch sw = new Stopwatch();
            // Must stay at 64 or below, since WaitHandle.WaitAll rejects arrays of more than 64
            // handles.
            int numThreadsAndTasks = 64;

            ManualResetEventSlim[] mres = new ManualResetEventSlim[numThreadsAndTasks];

            for (int idx = 0; idx < mres.Length; ++idx)
            {
                mres[idx] = new ManualResetEventSlim(false);
            }

            long elapsedthreadtimemilliseconds = 0;
            long elapsedtasktimemilliseconds = 0;

            sw.Start();
            for (int idx = 0; idx < mres.Length; ++idx)
            {
                // Copies the loop variable so each lambda captures its own index; capturing idx
                // directly could let a late-running lambda read a later value, up to 64, and index
                // past the array.
                int i = idx;
                Thread t = new Thread(new ParameterizedThreadStart(
                    (state) =>
                         {
                             for (int idx2 = 0; idx2 < 10; ++idx2)
                             {
                                 Console.WriteLine(
                                  string.Format("Thread : {0}, outputing {1}",
                                  state.ToString(), idx2.ToString()));
                             }

                             mres[i].Set();
                         }
                    )
                );
                t.Start(string.Format("Thread{0}", idx.ToString()));
            }
            // Blocks until every thread has set its event, so the measured time covers thread
            // creation, startup and console output.
            WaitHandle.WaitAll(mres.Select(x => x.WaitHandle).ToArray());
            elapsedthreadtimemilliseconds = sw.ElapsedMilliseconds;
            // Reset stops the stopwatch and zeroes it, so the task round needs its own Start call.
            sw.Reset();
            
            for (int idx = 0; idx < mres.Length; ++idx)
            {
                // Events left set would make the task round's WaitAll return at once.
                mres[idx].Reset();

            }
            sw.Start();
            for (int idx = 0; idx < mres.Length; ++idx)
            {
                int i = idx;

                // The label string goes in as the state argument, so each task gets its label
                // without a capture.
                Task task = Task.Factory.StartNew(
                    (state) => 
                        {
                            for (int idx2 = 0; idx2 < 10; ++idx2)
                            {
                                 Console.WriteLine(
                                  string.Format("Task : {0}, outputing {1}",
                                  state.ToString(), idx2.ToString()));
                            }

                            mres[i].Set();
                        }
                    ,
                    string.Format("Task{0}", idx.ToString()));
            }
            WaitHandle.WaitAll(mres.Select(x => x.WaitHandle).ToArray());
            elapsedtasktimemilliseconds = sw.ElapsedMilliseconds;

            Console.WriteLine("Thread Time waited : {0}ms", 
                elapsedthreadtimemilliseconds);
            Console.WriteLine("Task Time waited : {0}ms", 
                elapsedtasktimemilliseconds);

            for (int idx = 0; idx < mres.Length; ++idx)
            {
                mres[idx].Reset();
            }
            
            Console.WriteLine("All done, press Enter to Quit");

            Console.ReadLine();
        }
    }
}
