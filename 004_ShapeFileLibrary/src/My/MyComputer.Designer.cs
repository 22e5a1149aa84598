using System.Diagnostics;
using System.Data.OleDb;
using Microsoft.VisualBasic.Devices;


namespace ShapeFileLibrary.My {
    /// <summary>
    /// Provides properties for accessing information about the computer hardware and operating
    /// system on which the application executes.
    /// </summary>
    internal class MyComputer : Computer {
        
        [global::System.Diagnostics.DebuggerStepThroughAttribute()]
        public MyComputer() {
        }
    }
}
