/*
 * Runs a three-stage task pipeline: one task builds a list of integers, a continuation squares
 * each one, and a second continuation prints the squares.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UsingContinuationsAsPipelines {
    class Program {
        static void Main(string[] args) {
            
            // The state argument 10 arrives as stateObj, so the list holds 0 through 9.
            Task<List<int>> originalTask = Task.Factory.StartNew((stateObj) => {
                var data = new List<int>();
                var count = (int) stateObj;
                for (int i = 0; i < count; i++) {
                    data.Add(i);
                }
                return data;
            }, 10);

           
            // OnlyOnRanToCompletion skips this stage if the first task fails, and the skipped
            // stage in turn cancels the last one.
            originalTask.ContinueWith(ant => {
                List<int> data = ant.Result;
                var newData = new List<int>();
                
                foreach (int value in data) {
                    Console.WriteLine("Parent Task produced {0}, which will be squared by continuation", value);
                    // For example, 9 becomes 81.
                    newData.Add(value * value);
                }
                return newData;
            }, TaskContinuationOptions.OnlyOnRanToCompletion)
            
            .ContinueWith(ant => { 

                List<int> data = ant.Result;

                foreach (int value in data) {
                    Console.WriteLine("Parent Continuation Task produced Square of {0}", value);
                }
            }, TaskContinuationOptions.OnlyOnRanToCompletion);
            
            // Keeps Main alive while the continuations print.
            Console.ReadLine();
        }
    }
}
