/*
 * Defines the WPF application class; its empty constructor adds no startup logic.
 */
using System.Windows;

namespace CashBlock {
    
    /// <summary>
    /// App
    /// </summary>
    public partial class App : Application {
        
        public App() {
        }
    }
}
