/*
 * Builds a subclass of a given type at run time, puts MutexDecoratorClassAttribute on it and
 * returns a new instance. The subclass lives in a fresh in-memory assembly and has only a
 * parameterless constructor, which calls the base one. The class attribute is a ContextAttribute
 * that contributes an object sink: a MutexDecorator that wraps the next sink in the call chain.
 * For each synchronous call message, the decorator looks up MutexDecoratorMethodAttribute on the
 * called method and caches it. If the method has it, the decorator holds that attribute's Mutex
 * while the call passes on.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Messaging;
using System.Threading;

namespace DravoLio.Utilities.Attribute
{
    /// <summary>
    /// Mutex decorator.
    /// </summary>
    public class MutexDecoratorCreator
    {
        /// <summary>
        /// Create an object with the decorator.
        /// </summary>
        /// <param name="type">Type to be created.</param>
        /// <returns></returns>
        public static object Create(Type type)
        {
            //1.创建程序集
            //1.1创建AssemblyName
            var guid = Guid.NewGuid();
            // A new Guid on each call gives each created type its own assembly, and using the same
            // string as the type name lets assemblyBuild.GetType find the type below.
            var assemblyName = "Creator" + guid;
            var typeName = "Creator" + guid;
            var assemblyName1 = new AssemblyName {Name = assemblyName};
            //1.2创建程序集
            var assemblyBuild =
                AssemblyBuilder.DefineDynamicAssembly(assemblyName1,
                    AssemblyBuilderAccess.Run);
            //2.创建模块和类
            //2.1得到模块
            var moduleBuild = assemblyBuild.DefineDynamicModule(assemblyName1.Name);
            //2.2定义类型
            var typeBuild = moduleBuild.DefineType(typeName,
                TypeAttributes.Public, type);

            //3.定义构造函数
            BuildConstructor(typeBuild, type);

            //4.创建类
            typeBuild.CreateTypeInfo();
            // Activator.CreateInstance needs a public parameterless constructor; the emitted
            // constructor's FamANDAssem (2) and Family (4) flags combine to 6, which is the value
            // of Public.
            return Activator.CreateInstance(assemblyBuild.GetType(typeName));
        }

        /// <summary>
        /// Build the default constructor
        /// </summary>
        /// <param name="typeBldr"></param>
        /// <param name="baseType"></param>
        /// <returns></returns>
        private static void BuildConstructor(TypeBuilder typeBldr,
            Type baseType)
        {
            //定义构造函数
            var cob = typeBldr.DefineConstructor(MethodAttributes.FamANDAssem
                                                 | MethodAttributes.Family

                                                 | MethodAttributes.HideBySig

                                                 | MethodAttributes.SpecialName
                                                 | MethodAttributes.RTSpecialName, CallingConventions.Standard,
                Type.EmptyTypes);
            //调用父类构造函数
            var baseCtor =
                baseType.GetConstructor(Type.EmptyTypes);

            var atts = typeof(MutexDecoratorClassAttribute);
            Type[] tl1 = {typeof(string)};
            // The attribute's constructor ignores this string argument and always passes
            // "MutexDecorator" to its base as the context property name.
            var cab = new CustomAttributeBuilder(atts.GetConstructor(tl1),
                new object[] {"111"});
            typeBldr.SetCustomAttribute(cab);

            //通过ilgenerater生成中间语言代码

            var il = cob.GetILGenerator();
            //调用操作数的父类构造函数
            il.Emit(OpCodes.Ldarg_0);
            // GetConstructor returns null when the base type has no public parameterless
            // constructor, and this Emit then throws ArgumentNullException.
            il.Emit(OpCodes.Call, baseCtor);
            //返回
            il.Emit(OpCodes.Ret);
        }

        /// <summary>
        /// Class decorator.
        /// </summary>
        [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false)]
        public class MutexDecoratorClassAttribute : ContextAttribute, IContributeObjectSink
        {
            public MutexDecoratorClassAttribute(string a) : base("MutexDecorator")
            {
            }

            public IMessageSink GetObjectSink(MarshalByRefObject obj, IMessageSink nextSink)
            {
                // Each call wraps the given sink in a new decorator, whose only per-instance state
                // is that next sink.
                return new MutexDecorator(nextSink);
            }

        }

        /// <summary>
        /// Method decorator.
        /// </summary>
        [AttributeUsage(AttributeTargets.Method | AttributeTargets.Interface, AllowMultiple = false)]
        public class MutexDecoratorMethodAttribute : System.Attribute, IContributeObjectSink
        {
            public Mutex Mutex;

            public MutexDecoratorMethodAttribute()
            {
                // The mutex is unnamed, so it is local to this process, and it starts unowned.
                Mutex = new Mutex();
            }

            public IMessageSink GetObjectSink(MarshalByRefObject obj, IMessageSink nextSink)
            {
                return new MutexDecorator(nextSink);
            }
        }

        /// <summary>
        /// Mutex decorator.
        /// </summary>
        public class MutexDecorator : IMessageSink
        {
            private readonly IMessageSink _NextSink;

            // One attribute instance per method, so every call to that method shares its Mutex.
            private static readonly ConcurrentDictionary<MethodBase, MutexDecoratorMethodAttribute> _MethodAttributes =
                new ConcurrentDictionary<MethodBase, MutexDecoratorMethodAttribute>();

            public MutexDecorator(IMessageSink nextSink)
            {
                _NextSink = nextSink;
            }

            public IMessageSink NextSink => _NextSink;

            /// <summary>
            /// Only synchronous calls are handled; an asynchronous message throws.
            /// </summary>
            public IMessageCtrl AsyncProcessMessage(IMessage msg, IMessageSink replySink) => throw new NotSupportedException();

            public IMessage SyncProcessMessage(IMessage msg)
            {
                IMessage reply = null;
                // Methods without the attribute are cached too, as null, so the reflection lookup
                // is not repeated for them. If two threads add the same method at once, GetOrAdd
                // returns the single stored attribute to both, so they still share one Mutex.
                var mutexDecoratorAttribute = msg is IMethodCallMessage methodCallMessage
                    ? _MethodAttributes.GetOrAdd(methodCallMessage.MethodBase,
                        m => System.Attribute.GetCustomAttribute(m,
                            typeof(MutexDecoratorMethodAttribute)) as MutexDecoratorMethodAttribute)
                    : null;
                if (mutexDecoratorAttribute == null)
                    // isn't a method call message
                    // or isn't decorated with the attribute
                {
                    reply = NextSink.SyncProcessMessage(msg);
                }
                else
                {
                    Console.WriteLine("todo");
                    // This blocks until the current thread owns the mutex. A thread that already
                    // owns it, as in a nested call to the same method, acquires it again without
                    // blocking.
                    mutexDecoratorAttribute.Mutex.WaitOne();
                    try
                    {
                        reply = NextSink.SyncProcessMessage(msg);
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                    finally
                    {
                        // This runs after both success and exception, on the thread that acquired
                        // the mutex, which ReleaseMutex requires.
                        mutexDecoratorAttribute.Mutex.ReleaseMutex();
                    }
                }

                return reply;

            }
        }
    }
}
