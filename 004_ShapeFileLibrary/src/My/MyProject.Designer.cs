using System;
using System.Diagnostics;
using System.Data.OleDb;


namespace ShapeFileLibrary.My {
    /// <summary>
    /// Module used to define the properties that are available in the My Namespace for this application.
    /// </summary>
    [global::Microsoft.VisualBasic.HideModuleNameAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed class MyProject {
        
        [global::System.ThreadStaticAttribute()]
        private static MyApplication _Application;


    [global::System.Diagnostics.DebuggerHiddenAttribute()]
    public static MyApplication Application {
        [global::System.Diagnostics.DebuggerStepThroughAttribute()]
        get {
                if ((_Application == null)) {
                    _Application = new MyApplication();
                }
                return _Application;
            }
    }
        
        [global::System.ThreadStaticAttribute()]
        private static MyComputer _Computer;


    [global::System.Diagnostics.DebuggerHiddenAttribute()]
    public static MyComputer Computer {
        [global::System.Diagnostics.DebuggerStepThroughAttribute()]
        get {
                if ((_Computer == null)) {
                    _Computer = new MyComputer();
                }
                return _Computer;
            }
    }
        
        [global::System.ThreadStaticAttribute()]
        private static global::Microsoft.VisualBasic.ApplicationServices.User _User;


    [global::System.Diagnostics.DebuggerHiddenAttribute()]
    public static global::Microsoft.VisualBasic.ApplicationServices.User User {
        [global::System.Diagnostics.DebuggerStepThroughAttribute()]
        get {
                if ((_User == null)) {
                    _User = new global::Microsoft.VisualBasic.ApplicationServices.User();
                }
                return _User;
            }
    }
    }
}
