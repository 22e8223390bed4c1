namespace FenviDex.Properties
{
    /// <summary>
    ///   一个强类型的资源类，用于查找本地化的字符串等。
    /// </summary>
    // 此类是由 StronglyTypedResourceBuilder
    // 类通过类似于 ResGen 或 Visual Studio 的工具自动生成的。
    // 若要添加或移除成员，请编辑 .ResX 文件，然后重新运行 ResGen
    // (以 /str 作为命令选项)，或重新生成 VS 项目。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() 
		{
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                return null;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return null;
            }
            set {
            }
        }

        // No image files: every bitmap is a blank generated placeholder, every icon the system application icon.
        private static global::System.Drawing.Bitmap Placeholder() {
            return new global::System.Drawing.Bitmap(16, 16);
        }

        internal static global::System.Drawing.Bitmap ButtonInDefault {
            get {
                return Placeholder();
            }
        }

        internal static global::System.Drawing.Bitmap ButtonInPress {
            get {
                return Placeholder();
            }
        }

        internal static global::System.Drawing.Bitmap close_hot {
            get {
                return Placeholder();
            }
        }

        internal static global::System.Drawing.Bitmap close_hover {
            get {
                return Placeholder();
            }
        }

        internal static global::System.Drawing.Bitmap close_normal {
            get {
                return Placeholder();
            }
        }

        internal static global::System.Drawing.Bitmap EnterButtonInDefault {
            get {
                return Placeholder();
            }
        }

        internal static global::System.Drawing.Bitmap EnterButtonInPress {
            get {
                return Placeholder();
            }
        }

        internal static global::System.Drawing.Bitmap Error {
            get {
                return Placeholder();
            }
        }

        internal static global::System.Drawing.Bitmap Header {
            get {
                return Placeholder();
            }
        }

        internal static global::System.Drawing.Bitmap Information {
            get {
                return Placeholder();
            }
        }

        internal static global::System.Drawing.Bitmap LeftInDefault {
            get {
                return Placeholder();
            }
        }

        internal static global::System.Drawing.Bitmap min_hot {
            get {
                return Placeholder();
            }
        }

        internal static global::System.Drawing.Bitmap min_hover {
            get {
                return Placeholder();
            }
        }

        internal static global::System.Drawing.Bitmap min_nobak_hot {
            get {
                return Placeholder();
            }
        }

        internal static global::System.Drawing.Bitmap min_nobak_normal {
            get {
                return Placeholder();
            }
        }

        internal static global::System.Drawing.Bitmap min_noraml {
            get {
                return Placeholder();
            }
        }

        internal static global::System.Drawing.Bitmap min_normal {
            get {
                return Placeholder();
            }
        }

        internal static global::System.Drawing.Bitmap min_pushed {
            get {
                return Placeholder();
            }
        }

        internal static global::System.Drawing.Bitmap TipCloseInDefault {
            get {
                return Placeholder();
            }
        }

        internal static global::System.Drawing.Bitmap TipCloseInPress {
            get {
                return Placeholder();
            }
        }

        internal static global::System.Drawing.Bitmap update_title_bg {
            get {
                return Placeholder();
            }
        }

        internal static global::System.Drawing.Icon updatelogo {
            get {
                return new global::System.Drawing.Icon(global::System.Drawing.SystemIcons.Application, 32, 32);
            }
        }

        internal static global::System.Drawing.Icon updatelogo_international {
            get {
                return new global::System.Drawing.Icon(global::System.Drawing.SystemIcons.Application, 32, 32);
            }
        }
    }
}
