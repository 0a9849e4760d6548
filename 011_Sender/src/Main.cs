/*
 * Prints done and waits for one line of console input before exiting.
 */
using System;
using Sender.Client;
using Sender.Resources;

namespace Sender {
    class ТЕСТлибы {

        static void Main(string[] args) {
            Console.WriteLine("done");
            Console.ReadLine();
        }
    }


}
