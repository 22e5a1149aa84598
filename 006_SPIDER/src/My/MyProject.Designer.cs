using System;
using System.Diagnostics;
using System.Windows.Forms;


namespace SPIDER.My {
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
        private static global::Microsoft.VisualBasic.Devices.Computer _Computer;


    [global::System.Diagnostics.DebuggerHiddenAttribute()]
    public static global::Microsoft.VisualBasic.Devices.Computer Computer {
        [global::System.Diagnostics.DebuggerStepThroughAttribute()]
        get {
                if ((_Computer == null)) {
                    _Computer = new global::Microsoft.VisualBasic.Devices.Computer();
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
        
        [global::System.ThreadStaticAttribute()]
        private static MyForms _Forms;


    [global::System.Diagnostics.DebuggerHiddenAttribute()]
    public static MyForms Forms {
        [global::System.Diagnostics.DebuggerStepThroughAttribute()]
        get {
                if ((_Forms == null)) {
                    _Forms = new MyForms();
                }
                return _Forms;
            }
    }

        /// <summary>
        /// The default instance of each form, made anew when the one before was closed and disposed.
        /// </summary>
        internal sealed class MyForms {
            
            private static T Create__Instance__<T>(T Instance) where T : Form, new() {
                if (((Instance == null) || Instance.IsDisposed)) {
                    return new T();
                }
                return Instance;
            }
            
            private MainForm m_MainForm;
            
            public MainForm MainForm {
                get {
                    m_MainForm = Create__Instance__(m_MainForm);
                    return m_MainForm;
                }
            }
            
            private frmAbout m_frmAbout;
            
            public frmAbout frmAbout {
                get {
                    m_frmAbout = Create__Instance__(m_frmAbout);
                    return m_frmAbout;
                }
            }
        }
    }
}
