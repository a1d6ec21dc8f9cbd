/*
 * Provides a ResourceManager, created on demand, for the assembly's resource set named
 * appstore1._03.Properties.Resources, along with a stored culture value.
 */
using System.Reflection;
using System.Resources;
using System.Globalization;

namespace appstore1._03.Properties {
    internal class Resources {
        private static ResourceManager _resMgr;
        private static CultureInfo _resCulture;
        internal Resources() {}
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Resources.ResourceManager ResourceManager {
            get {
                // The manager is created on first access and the same instance is returned
                // afterwards.
                if ((_resMgr == null)) {
                    _resMgr = new System.Resources.ResourceManager("appstore1._03.Properties.Resources", typeof(Resources).Assembly);
                }
                return _resMgr;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Globalization.CultureInfo Culture {
            // This is null until something assigns it.
            get { return _resCulture; }
            set { _resCulture = value; }
        }
    }
}
