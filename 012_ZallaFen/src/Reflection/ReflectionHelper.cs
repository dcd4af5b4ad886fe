using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.Data;
using System.ComponentModel;


namespace ZallaFen.Reflection
{
	/// <summary>
	/// Class to modify class fields
	/// and access all class
	/// informations through Reflection
	/// and GetProperty/GetMethodInfor
	/// </summary>
	public class ReflectionHelper
	{
		/// <summary>
		/// Holds a this of a C# 
		/// object e.g. form,class etc
		/// </summary>
		private Object m_object;
		private Type m_Type;
		/// <summary>
		/// obj must not be null, or every member that reads Type throws.
		/// </summary>
		public ReflectionHelper(object obj)
		{
			m_object = obj;
		}
		/// <summary>
		/// Returns a default handle when the type handle cannot be read.
		/// </summary>
		public RuntimeTypeHandle TypeHandle
		{
			get
			{
				RuntimeTypeHandle tHandle = new RuntimeTypeHandle();
				try
				{
					tHandle = Type.TypeHandle;
				}
				catch (NotSupportedException)
				{
				}
				catch (Exception)
				{}
				return tHandle;
			}
		}
		public Type Type
		{
			get
			{
				if (m_Type == null)
				{
					// The type is looked up once and cached for the lifetime of this helper.
					m_Type = m_object.GetType();
				}
				return m_Type;
			}
		}
		public string NameSpace
		{
			get { return Type.Namespace; }
		}
		public Assembly Assembly
		{
			get { return Type.Assembly; }
		}
		public Module Module
		{
			get { return Type.Module; }
		}
		public TypeAttributes Attribute
		{
			get { return Type.Attributes; }
		}
		public bool IsCOMObject
		{
			get { return Type.IsCOMObject; }
		}
		public bool IsAbstract
		{
			get { return Type.IsAbstract; }
		}
		public bool IsAnsiClass
		{
			get { return Type.IsAnsiClass; }
		}
		public bool IsArray
		{
			get { return Type.IsArray; }
		}
		public bool IsAutoClass
		{
			get { return Type.IsAutoClass; }
		}
		public bool IsByRef
		{
			get { return Type.IsByRef; }
		}
		public bool IsClass
		{
			get { return Type.IsClass; }
		}
		public bool IsEnum
		{
			get { return Type.IsEnum; }
		}
		public bool IsGenericType
		{
			get { return Type.IsGenericType; }
		}
		public bool IsCOMImported
		{
			get { return Type.IsImport; }
		}
		public bool IsInterface
		{
			get { return Type.IsInterface; }
		}
		public bool IsMarshalByRef
		{
			get { return Type.IsMarshalByRef; }
		}
		public bool IsNotPublic
		{
			get { return Type.IsNotPublic; }
		}
		public bool IsPublic
		{
			get { return Type.IsPublic; }
		}
		public bool IsSealed
		{
			get { return Type.IsSealed; }
		}
		public bool IsPointer
		{
			get { return Type.IsPointer; }
		}
		/// <summary>
		/// Gets the class type that was used to obtain this MemberInfo object.
		/// e.g. on an Array of Maple fields ReflectedType is Maple
		/// </summary>
		public Type ReflectedType
		{
			get { return Type.ReflectedType; }
		}
		public ConstructorInfo[] ConstructorInfos
		{
			get
			{
				return Type.GetConstructors(
					BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public |
					BindingFlags.NonPublic);
			}
		}
		/// <summary>
		/// Return MemberInfo objects for all public members or all the public members
		/// declared on the specific class.
		/// MemberInfo encapsulates properties,methods and fields
		/// </summary>
		public MemberInfo[] PublicMemberInfos
		{
			get
			{
				return Type.GetMembers(
					BindingFlags.Instance |
					BindingFlags.Static |
					BindingFlags.Public);
			}
		}
		/// <summary>
		/// Return MemberInfo objects for all non-public instance members
		/// of the specific class.
		/// MemberInfo encapsulates properties,methods and fields
		/// </summary>
		public MemberInfo[] PrivateMemberInfos
		{
			get
			{
				return Type.GetMembers(
					BindingFlags.Instance |
					BindingFlags.NonPublic);
			}
		}
		public MethodInfo[] PublicMethodInfos
		{
			get
			{
				return Type.GetMethods(
					BindingFlags.Instance |
					BindingFlags.Static |
					BindingFlags.Public);
			}
		}
		public MethodInfo[] PrivateMethodInfos
		{
			get
			{
				return Type.GetMethods(
					BindingFlags.Instance |
					BindingFlags.Static |
					BindingFlags.NonPublic);
			}
		}
		/// <summary>
		/// return the public properties defined in this class
		/// </summary>
		public PropertyInfo[] PublicPropertyInfos
		{
			get
			{
				return Type.GetProperties(
					BindingFlags.Instance |
					BindingFlags.Static |
					BindingFlags.Public);
			}
		}
		public PropertyInfo[] PrivatePropertyInfos
		{
			get
			{
				return Type.GetProperties(
					BindingFlags.Instance |
					BindingFlags.Static |
					BindingFlags.NonPublic);
			}
		}
		/// <summary>
		/// return the public fields defined in this class or 
		/// on any of its base classes
		/// </summary>
		public FieldInfo[] PublicFieldInfos
		{
			get
			{
				return Type.GetFields(
					BindingFlags.Instance |
					BindingFlags.Static |
					BindingFlags.Public);
			}
		}
		public FieldInfo[] PrivateFieldInfos
		{
			get
			{
				return Type.GetFields(
					BindingFlags.Instance |
					BindingFlags.Static |
					BindingFlags.NonPublic);
			}
		}
		public EventInfo[] PublicEventInfos
		{
			get
			{
				return Type.GetEvents(
					BindingFlags.Instance |
					BindingFlags.Public);
			}
		}
		public EventInfo[] PrivateEventInfos
		{
			get
			{
				return Type.GetEvents(
					BindingFlags.Instance |
					BindingFlags.NonPublic);
			}
		}
		public Type[] Interfaces
		{
			get
			{
				return Type.GetInterfaces();
			}
		}

		/// <summary>
		/// Lists every attached event handler, keyed by the event key object. The object must have
		/// a non-public instance method get_Events returning an EventHandlerList, as Component
		/// does; otherwise methodGetEvents is null and this throws. The field names head, handler,
		/// key and next are private fields of the framework's EventHandlerList and its entry type,
		/// so this depends on that internal layout.
		/// </summary>
		public Dictionary<object, Delegate[]> BuildList()
		{
			// HACK : Reflection to the rescue.
			Dictionary<object, Delegate[]> list = new Dictionary<object, Delegate[]>();

			MethodInfo methodGetEvents = m_object.GetType().GetMethod("get_Events", BindingFlags.Instance | BindingFlags.NonPublic);
			EventHandlerList events = (EventHandlerList)methodGetEvents.Invoke(m_object, new object[] { });
			FieldInfo fieldHead = events.GetType().GetField("head", BindingFlags.Instance | BindingFlags.NonPublic);
			Object eventEntry = fieldHead.GetValue(events);

			// An object with no handlers has a null head, and the result is empty.
			if (eventEntry != null)
			{
				Type typeEntry = eventEntry.GetType();

				FieldInfo fieldHandler = typeEntry.GetField("handler", BindingFlags.Instance | BindingFlags.NonPublic);
				FieldInfo fieldKey = typeEntry.GetField("key", BindingFlags.Instance | BindingFlags.NonPublic);
				FieldInfo fieldNext = typeEntry.GetField("next", BindingFlags.Instance | BindingFlags.NonPublic);

				list = BuildListWalk(list, eventEntry, fieldHandler, fieldKey, fieldNext);
			}

			return list;
		}

		/// <summary>
		/// Walks the linked entries recursively, one call per entry. Entries without a handler or
		/// with an empty invocation list are skipped; a key seen twice makes Add throw.
		/// </summary>
		private Dictionary<object, Delegate[]> BuildListWalk(Dictionary<object, Delegate[]> dict, Object entry, FieldInfo delegateFI, FieldInfo keyFI, FieldInfo nextFI)
		{
			if (entry != null)
			{
				Delegate handler = (Delegate)delegateFI.GetValue(entry);
				Object key = keyFI.GetValue(entry);
				Object next = nextFI.GetValue(entry);

				if (handler != null)
				{
					Delegate[] invkList = handler.GetInvocationList();

					if (invkList != null && invkList.Length > 0)
					{
						dict.Add(key, invkList);
					}
				}

				if (next != null)
				{
					dict = BuildListWalk(dict, next, delegateFI, keyFI, nextFI);
				}
			}
			return dict;
		}

		/// <summary>
		/// Returns the value of a Class Property using Reflection.
		/// Property must be a Get Property of a Property defined in the
		/// Base Class or a subclass
		/// </summary>
		/// <param name="propertyName"></param>
		public object Get(string propertyName)
		{
			// GetProperty finds public properties only and returns null for an unknown name, which
			// then throws here. Overloaded names such as indexers throw an ambiguity error.
			PropertyInfo pi = Type.GetProperty(propertyName);
			return pi.GetValue(m_object, null);
		}
		public void Set(string propertyName, object value)
		{
			PropertyInfo pi = Type.GetProperty(propertyName);
			pi.SetValue(m_object, value, null);
		}

		public object InvokeMember(string name, BindingFlags flags, object target, Object[] args)
		{
			// A null binder means the default binder is used.
			return Type.InvokeMember(name, flags,
									 null,
									 target,
									 args);
		}
		public object InvokeMember(string name, BindingFlags flags, object target, Object[] args, System.Globalization.CultureInfo culture)
		{
			return Type.InvokeMember(name, flags,
									 null,
									 target,
									 args,
									 culture);
		}
		public object InvokeMember(string name, BindingFlags flags, object target, Object[] args, System.Globalization.CultureInfo culture,
								   ParameterModifier[] pMod, string[] namedParameters)
		{
			return Type.InvokeMember(name, flags,
									 null,
									 target,
									 args,
									 pMod,
									 culture,
									 namedParameters);
		}
		public bool IsAssignableFrom(Type t)
		{
			return Type.IsAssignableFrom(t);
		}
		/// <summary>
		/// "Click" becomes "_click" and matches the first public method whose name contains it,
		/// ignoring case, e.g. "btnOk_Click". Only that first match is invoked.
		/// </summary>
		public object InvokeMethod(string methodName)
		{
			object ret = null;
			string method = methodName;
			if (!method.StartsWith("_"))
			{
				method = "_" + methodName;
			}
			foreach (MethodInfo info in Type.GetMethods())
			{
				if (info.Name.ToLower().Contains(method.ToLower()))
				{
					ParameterInfo[] arr = info.GetParameters();
					object[] paramList = new object[arr.Length];
					int c = 0;
					foreach (ParameterInfo inf in arr)
					{
						// Compares the short type name; EventHandler<T> is named "EventHandler`1" and
						// does not match. Every parameter gets null, which Invoke turns into the
						// default value for value types.
						if (inf.ParameterType.Name == "EventHandler")
						{
							paramList[c] = null;
						}
						else
						{
							paramList[c] = null;
						}
						c++;
					}
					ret = InvokeMethod(info, m_object, paramList);
					break;
				}
			}
			// Null when no method matched, the method returns void, or the call threw.
			return ret;
		}
		/// <summary>
		/// Helper function to invoke a method on the given object instance
		/// and return its result, if any
		/// </summary>
		/// <param name="info"></param>
		/// <param name="o"></param>
		/// <param name="Parameters"></param>
		/// <returns></returns>
		private object InvokeMethod(MethodInfo info, object o,
			object[] Parameters)
		{
			// All exceptions from the call are swallowed, so a null result cannot be told apart
			// from a failure.
			object Result = null;
			try
			{
				if (info.GetParameters().Length == 0)
				{
					if (info.ReturnType.FullName == "System.Void")
					{
						// no Return value expexted
						info.Invoke(o, null);
					}
					else
					{
						Result = info.Invoke(o, null);
					}
				}
				else
				{
					if (info.ReturnType.FullName == "System.Void")
					{
						info.Invoke(o, Parameters);
					}
					else
					{
						Result = info.Invoke(o, Parameters);
					}
				}
			}
			catch (Exception)
			{
			}

			return Result;
		}

    public static List<string> GetAllFormsAsList(Assembly assembly)
    {
      List<string> objList = new List<string>();
      Type baseForm = typeof(Form);

      // GetTypes throws if any type in the assembly cannot be loaded. Only short names are
      // returned, so forms with the same name in different namespaces appear twice.
      Type[] types = assembly.GetTypes();
      foreach (Type t in types)
      {
        if (baseForm.IsAssignableFrom(t))
        {
          objList.Add(t.Name);
        }
      }
      return objList;
    }

    public static DataTable GetAllFormsAsTable(Assembly assembly)
    {
      DataTable objTable = new DataTable("Forms");
      // The table has a single string column, FormName, with one row per form.
      objTable.Columns.Add(new DataColumn("FormName", Type.GetType("System.String")));
      Type baseForm = typeof(Form);

      Type[] types = assembly.GetTypes();
      foreach (Type t in types)
      {
        if (baseForm.IsAssignableFrom(t))
        {
          objTable.Rows.Add(new object[] { t.Name });
        }
      }
      return objTable;
    }

    public static List<string> GetAllEnumsAsList(Assembly assembly)
    {
      List<string> objList = new List<string>();
      // Every enum type is assignable to System.Enum, so this collects all enums in the assembly.
      Type baseForm = typeof(Enum);

      Type[] types = assembly.GetTypes();
      foreach (Type t in types)
      {
        if (baseForm.IsAssignableFrom(t))
        {
          objList.Add(t.Name);
        }
      }
      return objList;
    }
  }
}
