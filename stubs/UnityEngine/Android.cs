// Stand-in for Unity's Android bridge (AndroidJavaObject/Class/Proxy/Runnable; Unity is not on this machine and there
// is no JVM): a Java class name resolves to a C# stand-in marked [JavaClass] in stubs, calls go by method name and
// arguments through reflection, and an unknown class throws as a missing Java class would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public sealed class AndroidJavaException : Exception
    {
        internal AndroidJavaException(string message, Exception inner = null) : base(message, inner) { }
    }

    /// <summary>Stand-in only: names the Java class (or interface) a C# stand-in type plays for the bridge.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public sealed class JavaClassAttribute : Attribute
    {
        public readonly string name;
        public JavaClassAttribute(string name) { this.name = name; }
    }

    public class AndroidJavaObject
    {
        internal readonly Type type;
        internal readonly object instance;

        public AndroidJavaObject(string className, params object[] args)
        {
            type = JavaBridge.FindClass(className);
            var ctor = JavaBridge.Match(type.GetConstructors(), ".ctor", args, null);
            if (ctor == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: " + className + ".<init>");
            instance = JavaBridge.Run(() => ((ConstructorInfo)ctor).Invoke(JavaBridge.Unwrap(args)));
        }

        internal AndroidJavaObject(Type type, object instance)
        {
            this.type = type;
            this.instance = instance;
        }

        public void Call(string methodName, params object[] args) { JavaBridge.Invoke(this, false, methodName, args, null); }
        public T Call<T>(string methodName, params object[] args) { return JavaBridge.Result<T>(JavaBridge.Invoke(this, false, methodName, args, typeof(T))); }
        public void CallStatic(string methodName, params object[] args) { JavaBridge.Invoke(this, true, methodName, args, null); }
        public T CallStatic<T>(string methodName, params object[] args) { return JavaBridge.Result<T>(JavaBridge.Invoke(this, true, methodName, args, typeof(T))); }

        public T GetStatic<T>(string fieldName)
        {
            var field = type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static);
            if (field == null) throw new AndroidJavaException("java.lang.NoSuchFieldError: " + fieldName);
            return JavaBridge.Result<T>(field.GetValue(null));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(JavaBridge.FindClass(className), null) { }
    }

    /// <summary>
    /// A C# object standing for a Java interface: the Java side (here a stand-in) calls its methods by name
    /// through Invoke, as the JVM's proxy would.
    /// </summary>
    public class AndroidJavaProxy
    {
        public readonly AndroidJavaClass javaInterface;

        public AndroidJavaProxy(string javaInterface) { this.javaInterface = new AndroidJavaClass(javaInterface); }

        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            args = args ?? new object[0];
            var methods = GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance);
            var method = JavaBridge.Match(methods, methodName, args, null, false);
            if (method == null) throw new Exception("No such proxy method: " + GetType() + "." + methodName + " with " + args.Length + " argument(s)");
            object result;
            try { result = method.Invoke(this, args); }
            catch (TargetInvocationException ex) { ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); throw; }
            return result == null ? null : new AndroidJavaObject(result.GetType(), result);
        }
    }

    static class JavaBridge
    {
        static Dictionary<string, Type> classes;

        internal static Type FindClass(string className)
        {
            if (classes == null)
                classes = typeof(JavaBridge).Assembly.GetTypes()
                    .Where(t => t.IsDefined(typeof(JavaClassAttribute), false))
                    .ToDictionary(t => t.GetCustomAttribute<JavaClassAttribute>().name);
            if (className == null || !classes.TryGetValue(className.Replace('/', '.'), out var type))
                throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
            return type;
        }

        internal static object Invoke(AndroidJavaObject target, bool isStatic, string methodName, object[] args, Type returns)
        {
            var flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            var methods = target.type.GetMethods(flags);
            var method = isStatic || target.instance != null ? (MethodInfo)Match(methods, methodName, args, returns) : null;
            if (method == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: " + target.type.Name + "." + methodName);
            return Run(() => method.Invoke(isStatic ? null : target.instance, Unwrap(args)));
        }

        /// <summary>The method of that name whose parameters take the arguments, as a JNI signature would pick it.
        /// returns: null for void, else the type asked of Call&lt;T&gt;.</summary>
        internal static MethodBase Match(IEnumerable<MethodBase> methods, string name, object[] args, Type returns, bool checkReturn = true)
        {
            var values = Unwrap(args);
            return methods.FirstOrDefault(m => m.Name == name
                && (!checkReturn || !(m is MethodInfo mi) || Returns(mi.ReturnType, returns))
                && Takes(m.GetParameters(), values));
        }

        static bool Returns(Type actual, Type asked)
        {
            if (asked == null) return actual == typeof(void);
            if (asked == typeof(AndroidJavaObject)) return actual != typeof(void) && !actual.IsPrimitive && actual != typeof(string);
            return actual == asked;
        }

        static bool Takes(ParameterInfo[] parameters, object[] args)
        {
            if (parameters.Length != args.Length) return false;
            for (int i = 0; i < args.Length; i++)
            {
                Type p = parameters[i].ParameterType;
                // A null argument has JNI's java.lang.Object signature, so it only fits an Object parameter.
                if (args[i] == null ? p != typeof(object) : !p.IsInstanceOfType(args[i])) return false;
            }
            return true;
        }

        /// <summary>What the Java side receives: a wrapped object's instance, a class's Class (here its Type).</summary>
        internal static object[] Unwrap(object[] args)
        {
            return (args ?? new object[0]).Select(a => a is AndroidJavaClass c ? c.type : a is AndroidJavaObject o ? o.instance : a).ToArray();
        }

        internal static T Result<T>(object value)
        {
            if (value == null) return default(T);
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(value.GetType(), value);
            return (T)Convert.ChangeType(value, typeof(T));
        }

        /// <summary>A Java exception thrown in the called method reaches the caller as an AndroidJavaException.</summary>
        internal static object Run(Func<object> call)
        {
            try { return call(); }
            catch (TargetInvocationException ex)
            {
                var inner = ex.InnerException;
                if (inner is AndroidJavaException) ExceptionDispatchInfo.Capture(inner).Throw();
                throw new AndroidJavaException(inner.GetType().FullName + ": " + inner.Message, inner);
            }
        }
    }
}
