// Stands in for the engine's Android Java bridge (AndroidJavaObject, AndroidJavaClass): a small
// model of the Java classes the game reaches through it: the current activity, its package
// manager's installed packages (the comma-separated environment variable INSTALLED_PACKAGES),
// Intent, Uri.parse and createChooser. startActivity prints the intent it is given.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        private const string UnityPlayer = "com.unity3d.player.UnityPlayer";
        private const string Activity = "com.unity3d.player.UnityPlayerActivity";
        private const string PackageManager = "android.content.pm.PackageManager";
        private const string PackageInfo = "android.content.pm.PackageInfo";
        private const string ArrayList = "java.util.ArrayList";
        private const string Intent = "android.content.Intent";
        private const string Uri = "android.net.Uri";
        private const string JavaClass = "java.lang.Class";

        private static readonly string[] s_classes = { UnityPlayer, Activity, PackageManager, PackageInfo, ArrayList, Intent, Uri };

        // Android's own values of the Intent constants the model uses.
        private static readonly Dictionary<string, string> s_intentConstants = new Dictionary<string, string>
        {
            { "ACTION_SEND", "android.intent.action.SEND" },
            { "ACTION_CHOOSER", "android.intent.action.CHOOSER" },
            { "EXTRA_STREAM", "android.intent.extra.STREAM" },
            { "EXTRA_SUBJECT", "android.intent.extra.SUBJECT" },
            { "EXTRA_TEXT", "android.intent.extra.TEXT" },
            { "EXTRA_INTENT", "android.intent.extra.INTENT" },
            { "EXTRA_TITLE", "android.intent.extra.TITLE" },
        };

        // The Java class, and the object's fields under their Java names.
        private string m_className;
        private bool m_isClass;
        private readonly Dictionary<string, object> m_fields = new Dictionary<string, object>();

        private protected AndroidJavaObject() { }

        /// <summary>
        /// Unity's AndroidJavaObject constructor builds any Java class through JNI from matching
        /// constructor arguments. This stub accepts only an Intent with no arguments and throws
        /// InvalidOperationException for everything else.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            m_className = Known(className);
            if (className != Intent || (args != null && args.Length != 0))
            {
                throw NoSuchMethod("<init>");
            }
            m_fields["mExtras"] = new List<KeyValuePair<string, object>>();
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return As<T>(Invoke(methodName, args), methodName);
        }

        public T Get<T>(string fieldName)
        {
            object value;
            if (m_isClass || !m_fields.TryGetValue(fieldName, out value))
            {
                throw NoSuchField(fieldName);
            }
            return As<T>(value, fieldName);
        }

        public T GetStatic<T>(string fieldName)
        {
            string constant;
            if (m_className == UnityPlayer && fieldName == "currentActivity")
            {
                return As<T>(New(Activity), fieldName);
            }
            if (m_className == Intent && s_intentConstants.TryGetValue(fieldName, out constant))
            {
                return As<T>(constant, fieldName);
            }
            throw NoSuchField(fieldName);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            switch (m_className + "." + methodName)
            {
                case Uri + ".parse":
                    var uri = New(Uri);
                    uri.m_fields["uriString"] = Arg<string>(args, 0, 1, methodName);
                    return As<T>(uri, methodName);
                case Intent + ".createChooser":
                    var target = IntentArg(args, 0, 2, methodName);
                    var chooser = New(Intent);
                    chooser.m_fields["mExtras"] = new List<KeyValuePair<string, object>>();
                    chooser.m_fields["mAction"] = s_intentConstants["ACTION_CHOOSER"];
                    chooser.PutExtra(s_intentConstants["EXTRA_INTENT"], target);
                    chooser.PutExtra(s_intentConstants["EXTRA_TITLE"], Arg<string>(args, 1, 2, methodName));
                    return As<T>(chooser, methodName);
                default:
                    throw NoSuchMethod(methodName);
            }
        }

        private object Invoke(string methodName, object[] args)
        {
            switch ((m_isClass ? JavaClass : m_className) + "." + methodName)
            {
                case Activity + ".getPackageManager":
                    Arity(args, 0, methodName);
                    return New(PackageManager);
                // Here startActivity only prints the intent as text, whereas on a device the
                // activity, such as a share chooser, would start.
                case Activity + ".startActivity":
                    EngineHost.Print("android", "startActivity " + IntentArg(args, 0, 1, methodName).Describe());
                    return null;
                case PackageManager + ".getInstalledPackages":
                    // The flags int is checked for type but otherwise ignored, unlike Android,
                    // where it selects which details each PackageInfo carries; here each entry
                    // holds only packageName.
                    Arg<int>(args, 0, 1, methodName);
                    return InstalledPackages();
                case ArrayList + ".size":
                    Arity(args, 0, methodName);
                    return Elements.Count;
                case ArrayList + ".get":
                    int index = Arg<int>(args, 0, 1, methodName);
                    if (index < 0 || index >= Elements.Count)
                    {
                        // A bad index throws ArgumentOutOfRangeException carrying the Java
                        // message, where Unity would throw AndroidJavaException from the Java
                        // IndexOutOfBoundsException.
                        throw new ArgumentOutOfRangeException("index", "java.lang.IndexOutOfBoundsException: Index: " + index + ", Size: " + Elements.Count);
                    }
                    return Elements[index];
                case Intent + ".setAction":
                    m_fields["mAction"] = Arg<string>(args, 0, 1, methodName);
                    return this;
                case Intent + ".setType":
                    m_fields["mType"] = Arg<string>(args, 0, 1, methodName);
                    return this;
                case Intent + ".putExtra":
                    Arity(args, 2, methodName);
                    PutExtra(Arg<string>(args, 0, 2, methodName), args[1]);
                    return this;
                default:
                    throw NoSuchMethod(methodName);
            }
        }

        private static AndroidJavaObject InstalledPackages()
        {
            var list = New(ArrayList);
            var elements = new List<object>();
            string names = Environment.GetEnvironmentVariable("INSTALLED_PACKAGES") ?? "";
            foreach (string name in names.Split(','))
            {
                if (name.Trim().Length == 0)
                {
                    continue;
                }
                var info = New(PackageInfo);
                info.m_fields["packageName"] = name.Trim();
                elements.Add(info);
            }
            list.m_fields["elementData"] = elements;
            return list;
        }

        private List<object> Elements => (List<object>)m_fields["elementData"];

        private List<KeyValuePair<string, object>> Extras => (List<KeyValuePair<string, object>>)m_fields["mExtras"];

        private void PutExtra(string name, object value)
        {
            Extras.RemoveAll(e => e.Key == name);
            Extras.Add(new KeyValuePair<string, object>(name, value));
        }

        // An intent as startActivity prints it: action, type and each extra as name=value.
        private string Describe()
        {
            var parts = new List<string>();
            object value;
            if (m_fields.TryGetValue("mAction", out value))
            {
                parts.Add("act=" + value);
            }
            if (m_fields.TryGetValue("mType", out value))
            {
                parts.Add("typ=" + value);
            }
            if (Extras.Count > 0)
            {
                parts.Add("extras={" + string.Join(", ", Extras.ConvertAll(e => e.Key + "=" + Show(e.Value))) + "}");
            }
            return "Intent { " + string.Join(" ", parts) + " }";
        }

        private static string Show(object value)
        {
            var obj = value as AndroidJavaObject;
            if (obj != null && !obj.m_isClass && obj.m_className == Intent)
            {
                return obj.Describe();
            }
            if (obj != null && !obj.m_isClass && obj.m_className == Uri)
            {
                return (string)obj.m_fields["uriString"];
            }
            if (obj != null)
            {
                return obj.m_className;
            }
            return value == null ? "null" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static AndroidJavaObject New(string className)
        {
            var obj = new AndroidJavaObject();
            obj.m_className = className;
            return obj;
        }

        private protected void BindClass(string className)
        {
            m_className = Known(className);
            m_isClass = true;
        }

        private static string Known(string className)
        {
            if (Array.IndexOf(s_classes, className) < 0)
            {
                // Unity reports a missing class as AndroidJavaException from any class the device
                // lacks. This stub throws InvalidOperationException for every class outside its
                // own short list.
                throw new InvalidOperationException("java.lang.ClassNotFoundException: " + className);
            }
            return className;
        }

        private T As<T>(object value, string member)
        {
            if (value == null)
            {
                return default(T);
            }
            if (value is T result)
            {
                return result;
            }
            throw new InvalidCastException(m_className + "." + member + " gives " + value.GetType().Name + ", not " + typeof(T).Name);
        }

        private T Arg<T>(object[] args, int index, int count, string member)
        {
            Arity(args, count, member);
            if (args[index] is T value)
            {
                return value;
            }
            throw NoSuchMethod(member);
        }

        private AndroidJavaObject IntentArg(object[] args, int index, int count, string member)
        {
            var intent = Arg<AndroidJavaObject>(args, index, count, member);
            if (intent.m_isClass || intent.m_className != Intent)
            {
                throw NoSuchMethod(member);
            }
            return intent;
        }

        private void Arity(object[] args, int count, string member)
        {
            if ((args == null ? 0 : args.Length) != count)
            {
                throw NoSuchMethod(member);
            }
        }

        /// <summary>
        /// Missing methods and fields, and argument lists of the wrong count or type, surface here
        /// as InvalidOperationException rather than Unity's AndroidJavaException.
        /// </summary>
        private Exception NoSuchMethod(string method)
        {
            return new InvalidOperationException("java.lang.NoSuchMethodError: no method '" + method + "' in " + m_className);
        }

        private Exception NoSuchField(string field)
        {
            return new InvalidOperationException("java.lang.NoSuchFieldError: no field '" + field + "' in " + m_className);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            BindClass(className);
        }
    }
}
