using System;
using System.Reflection;
using System.Reflection.Emit;

namespace ZallaFen {
    #region Class:	ObjectCreateMethod

    /// <summary>
    /// Description of ObjectCreateMethod.
    /// </summary>
    public class ObjectCreateMethod {

        /// <summary>
        /// Parameterless delegate matching the emitted method, which returns the new object as
        /// object.
        /// </summary>
        private delegate object MethodInvoker();

        private MethodInvoker methodHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectCreateMethod"/> class.
        /// </summary>
        /// <param name="type">The type.</param>
        public ObjectCreateMethod(Type type) {
            // GetConstructor returns null when there is no public parameterless constructor;
            // CreateMethod then throws on target.DeclaringType.
            CreateMethod(type.GetConstructor(Type.EmptyTypes));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectCreateMethod"/> class.
        /// </summary>
        /// <param name="target">The target.</param>
        public ObjectCreateMethod(ConstructorInfo target) {
            CreateMethod(target);
        }



        private void CreateMethod(ConstructorInfo target) {
            // The dynamic method is tied to the declaring type, so it may call that type's
            // non-public constructors.
            DynamicMethod dynamicMethod = new DynamicMethod(string.Empty, typeof(object), new Type[0], target.DeclaringType);
            ILGenerator il = dynamicMethod.GetILGenerator();
            il.DeclareLocal(target.DeclaringType);
            // Only constructors without parameters work: nothing is pushed before newobj.
            il.Emit(OpCodes.Newobj, target);
            // The store and reload through a local change nothing in the result; value types are
            // returned unboxed, so this path suits reference types.
            il.Emit(OpCodes.Stloc_0);
            il.Emit(OpCodes.Ldloc_0);
            il.Emit(OpCodes.Ret);
            // The delegate is built once here so each CreateInstance call avoids reflection.
            methodHandler = (MethodInvoker)dynamicMethod.CreateDelegate(typeof(MethodInvoker));
        }

        /// <summary>
        /// Creates the instance.
        /// </summary>
        /// <returns></returns>
        public object CreateInstance() {
            return methodHandler();
        }


    }
    #endregion
}
