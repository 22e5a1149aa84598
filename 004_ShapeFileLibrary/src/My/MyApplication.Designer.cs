using System.Diagnostics;
using Microsoft.VisualBasic.ApplicationServices;


namespace ShapeFileLibrary.My {
    internal class MyApplication : Microsoft.VisualBasic.ApplicationServices.ApplicationBase {
        
        [global::System.Diagnostics.DebuggerStepThroughAttribute()]
        public MyApplication() {
        }
    }
}
