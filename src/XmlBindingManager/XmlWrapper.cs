/*
 * Builds, at run time, a tree of classes that mirrors the element structure under an XML node, and
 * one live instance of it whose string properties read and write the document directly. Initialize
 * opens a dynamic assembly named after the node's local name, then parseNode and parse recurse
 * over child elements, defining one type per element with a string property per attribute (or a
 * Text property) and a property holding each child element's object. Every generated accessor
 * calls back into GetValue or SetValue on this wrapper with an absolute XPath fixed at build time.
 * KeyMapping and Node must be set before Initialize, since naming and XPath building consult the
 * mapping.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Threading;
using System.Xml;

namespace XmlBindingManager
{
	public class XmlWrapper
	{
		private AssemblyName _assemblyName;
		private AssemblyBuilder _assemblyBuilder;
		private ModuleBuilder _moduleBuilder;
		private string _namespace;
		private MethodInfo _getCall;
		private MethodInfo _setCall;
		
		private object _boundObject = null;
		private XmlNode _node = null;
		/// <summary>
		/// Keys are element names and values are expected to be TagSetting entries naming the
		/// attribute that tells repeated elements apart.
		/// </summary>
		private Hashtable _keyMapping = new Hashtable();
		
		public XmlWrapper()
		{}
		public XmlWrapper(XmlNode node)
		{
			_node = node;
		}
		public Hashtable KeyMapping
		{
			get { return _keyMapping; }
			set { _keyMapping = value; }
		}
		public XmlNode Node
		{
			get { return _node; }
			set { _node = value; }
		}
		public object BoundObject
		{
			get { return _boundObject; }
		}
		/// <summary>
		/// Generated getters land here, so a path that matches nothing reads as an empty string
		/// rather than null.
		/// </summary>
		public string GetValue(string xpath)
		{
			XmlNode node = _node.SelectSingleNode(xpath);
			if(node == null)
				return "";
			return node.InnerText;
		}
		/// <summary>
		/// Generated setters land here and overwrite the inner text of the first match.
		/// </summary>
		public void SetValue(string xpath, string value)
		{
			XmlNode node = _node.SelectSingleNode(xpath);
			node.InnerText = value;
		}
		/// <summary>
		/// The two MethodInfo lookups must happen before parseNode, because buildProperty emits
		/// calls to them into every accessor.
		/// </summary>
		public void Initialize()
		{
			AppDomain appDomain = Thread.GetDomain();
			_assemblyName = new AssemblyName();
			_assemblyName.Name = _node.LocalName;
			_assemblyBuilder = appDomain.DefineDynamicAssembly(_assemblyName, AssemblyBuilderAccess.RunAndSave);
			_moduleBuilder = _assemblyBuilder.DefineDynamicModule(_assemblyName.Name + "Module", _assemblyName.Name + ".dll");
			_namespace =GetType().Namespace;
			_getCall = GetType().GetMethod("GetValue");
			_setCall = GetType().GetMethod("SetValue");
			parseNode(_node);
		}
		/// <summary>
		/// Returns null until Initialize has produced the bound object.
		/// </summary>
		public object GetObject(string objectName)
		{
			if(_boundObject == null)
				return null;
			return findObject(_boundObject, objectName);
		}
		/// <summary>
		/// Only public instance properties are found; any other name raises ArgumentException.
		/// </summary>
		public object GetPropertyValue(object obj, string property)
		{
			PropertyInfo info = obj.GetType().GetProperty(property);
			if(info == null)
				throw new ArgumentException("no such public property");
			return info.GetValue(obj, null);
		}
		/// <summary>
		/// The as-cast yields null for child-object properties, which are not strings.
		/// </summary>
		public string GetPropertyStringValue(object obj, string property)
		{
			return GetPropertyValue(obj, property) as string;
		}
		public string[] GetProperties(object obj)
		{
			PropertyInfo[] infoArr = obj.GetType().GetProperties();
			string[] arr = new string[infoArr.Length];
			int i = 0;
			foreach(PropertyInfo info in infoArr)
				arr[i++] = info.Name;
			return arr;
		}
		/// <summary>
		/// The root type gets no namespace prefix, and its constructor stores the wrapper before
		/// creating the child objects that parse returns.
		/// </summary>
		private void parseNode(XmlNode root)
		{
			string typeName = getTypeName(root, "");
			TypeBuilder typeBuilder = _moduleBuilder.DefineType(typeName, TypeAttributes.Public);
			FieldBuilder wrapperField = typeBuilder.DefineField("_wrapper", GetType(), FieldAttributes.Private);
			
			ConstructorBuilder constructorBuilder = typeBuilder.DefineConstructor(
				MethodAttributes.Public,
				CallingConventions.Standard,
				new Type[] { GetType() });			
			ILGenerator ilCtor = constructorBuilder.GetILGenerator();
			ilCtor.Emit(OpCodes.Ldarg_0);
			ilCtor.Emit(OpCodes.Ldarg_1);
			ilCtor.Emit(OpCodes.Stfld, wrapperField);

			ArrayList childFields = parse(root, typeBuilder);
			initializeFields(childFields, ilCtor);
			
			ilCtor.Emit(OpCodes.Ret);
			// Created last, because the root constructor's IL references child constructors that
			// parse has already finalised.
			Type pocoType = typeBuilder.CreateType();
			_boundObject = Activator.CreateInstance(pocoType, new object[] {this});
		}
		/// <summary>
		/// Returns the parent's child-object fields, or null when the element holds text, which the
		/// caller turns into a Text property.
		/// </summary>
		private ArrayList parse(XmlNode parentNode, TypeBuilder parentType)
		{
			ArrayList fields = new ArrayList();
			foreach(XmlNode childNode in parentNode.ChildNodes)
			{
				// A text child ends the scan at once, so the whole element is treated as
				// text-only.
				if(childNode.NodeType == XmlNodeType.Text)
					return null;
				if(childNode.NodeType == XmlNodeType.Comment)
					continue;

				// Nesting under the parent's full name keeps siblings apart, e.g. an item keyed
				// name="a" under Config becomes Config.A.
				string typeName = getTypeName(childNode, parentType.FullName);
				// Two elements resolving to the same type name are rejected instead of redefined.
				if(_moduleBuilder.GetType(typeName) != null)
					throw new InvalidOperationException(typeName
						+ "already exists. You have probably messed up the TagSettingList!");
				TypeBuilder typeBuilder = _moduleBuilder.DefineType(typeName, TypeAttributes.Public);

				FieldBuilder wrapperField = typeBuilder.DefineField("_wrapper", GetType(), FieldAttributes.Private);
				ConstructorBuilder ctorBuilder = typeBuilder.DefineConstructor(
					MethodAttributes.Public,
					CallingConventions.Standard,
					new Type[] { GetType() });
			
				ILGenerator ilCtor = ctorBuilder.GetILGenerator();
				ilCtor.Emit(OpCodes.Ldarg_0);
				ilCtor.Emit(OpCodes.Ldarg_1);
				ilCtor.Emit(OpCodes.Stfld, wrapperField);

				foreach(XmlAttribute attr in childNode.Attributes)
				{
					string xpath = buildXPathForProperty(childNode, attr);
					string propertyName = getClsCompliantName(attr.Name);
					buildProperty(typeBuilder, propertyName, wrapperField, xpath);
				}
				if(childNode.HasChildNodes)
				{
					ArrayList childFields = parse(childNode, typeBuilder);
					if(childFields == null) // we have a text node
						buildProperty(typeBuilder, "Text", wrapperField, getXPathPath(childNode));
					else
						initializeFields(childFields, ilCtor);
				}
					// Emitted after attribute properties and child initialisation so the
					// constructor finishes in one pass.
					ilCtor.Emit(OpCodes.Ret);
				// The child type must be complete before the parent uses it as a field type and
				// looks up its constructor.
				Type pocoType = typeBuilder.CreateType();
				fields.Add(buildChildTypeProperty(pocoType, parentType));
			}
			return fields;
		}
		/// <summary>
		/// For each field, the constructor pushes this and the wrapper argument, constructs the
		/// child with that wrapper and stores it, so the whole tree shares one wrapper.
		/// </summary>
		private void initializeFields(ArrayList childFields, ILGenerator ilCtor)
		{
			foreach(FieldBuilder field in childFields)
			{
				ConstructorInfo ctorInfo = field.FieldType.GetConstructor(new Type[] {GetType()});		
				ilCtor.Emit(OpCodes.Ldarg_0);
				ilCtor.Emit(OpCodes.Ldarg_1);
				ilCtor.Emit(OpCodes.Newobj, ctorInfo);
				ilCtor.Emit(OpCodes.Stfld, field);
			}
		}
		/// <summary>
		/// Depth-first search matching either the short or full type name, e.g. "A" or "Config.A";
		/// string properties are skipped since they are attributes or text, not child objects.
		/// </summary>
		private object findObject(object obj, string objectName)
		{
			Type type = obj.GetType();
			if(type.Name == objectName || type.FullName == objectName)
				return obj;
			PropertyInfo[] infoArr = type.GetProperties();
			foreach(PropertyInfo info in infoArr)
			{
				if(info.PropertyType == typeof(string))
					continue;
				object thisObject = info.GetValue(obj, null);
				if(thisObject == null)
					continue;
				object retObject = findObject(thisObject, objectName);
				if(retObject != null)
					return retObject;
			}
			return null;
		}
		/// <summary>
		/// The property takes the child type's short name and the backing field its lowercase form,
		/// e.g. type Config.A gives property A over field _a.
		/// </summary>
		private FieldBuilder buildChildTypeProperty(Type propertyType, TypeBuilder typeBuilder)
		{
			string privateKeyName = "_" + propertyType.Name.ToLower();
			FieldBuilder field = typeBuilder.DefineField(privateKeyName, propertyType, FieldAttributes.Private);
			PropertyBuilder prop = typeBuilder.DefineProperty(propertyType.Name, PropertyAttributes.None, propertyType, null);
			MethodBuilder getMethod = typeBuilder.DefineMethod("get_" + propertyType.Name, MethodAttributes.Public, propertyType, null);
			MethodBuilder setMethod = typeBuilder.DefineMethod("set_" + propertyType.Name, MethodAttributes.Public, null, new Type[] { propertyType });
				
			ILGenerator ilGetIL = getMethod.GetILGenerator();
			ilGetIL.Emit(OpCodes.Ldarg_0);
			ilGetIL.Emit(OpCodes.Ldfld, field);
			ilGetIL.Emit(OpCodes.Ret);

			ILGenerator ilSetIL = setMethod.GetILGenerator();
			ilSetIL.Emit(OpCodes.Ldarg_0);
			ilSetIL.Emit(OpCodes.Ldarg_1);
			ilSetIL.Emit(OpCodes.Stfld, field);
			ilSetIL.Emit(OpCodes.Ret);
			prop.SetGetMethod(getMethod);
			prop.SetSetMethod(setMethod);
			return field;
		}
		/// <summary>
		/// The XPath is baked into the IL as a string literal, so the accessor always addresses the
		/// node that path describes.
		/// </summary>
		private void buildProperty(TypeBuilder typeBuilder, string propertyName, FieldBuilder wrapperField, string xpath)
		{
			// create a new property
			PropertyBuilder propertyBuilder = typeBuilder.DefineProperty(
				propertyName,
				PropertyAttributes.None,
				typeof(string), 
				null);
			MethodBuilder getMethod = typeBuilder.DefineMethod(
				"get_" + propertyName, 
				MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig,
				typeof(string),
				null);
			MethodBuilder setMethod = typeBuilder.DefineMethod(
				"set_" + propertyName, 
				MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig,
				null,
				new Type[] { typeof(string) });
			
			ILGenerator ilGetIL = getMethod.GetILGenerator();
			ilGetIL.Emit(OpCodes.Ldarg_0);
			ilGetIL.Emit(OpCodes.Ldfld, wrapperField);
			ilGetIL.Emit(OpCodes.Ldstr, xpath);
			ilGetIL.Emit(OpCodes.Call, _getCall);
			ilGetIL.Emit(OpCodes.Ret);
				
			ILGenerator ilSetIL = setMethod.GetILGenerator();
			// Stack order matches SetValue(xpath, value) as an instance call: wrapper, path, then
			// the incoming value.
			ilSetIL.Emit(OpCodes.Ldarg_0);
			ilSetIL.Emit(OpCodes.Ldfld, wrapperField);
			ilSetIL.Emit(OpCodes.Ldstr, xpath);
			ilSetIL.Emit(OpCodes.Ldarg_1); 
			ilSetIL.Emit(OpCodes.Call, _setCall);
			ilSetIL.Emit(OpCodes.Ret);
			propertyBuilder.SetGetMethod(getMethod);
			propertyBuilder.SetSetMethod(setMethod);
		}
		private string buildXPathForProperty(XmlNode node, XmlAttribute attribute)
		{
			return getXPathPath(node) + "/@" + attribute.Name;
		}
		private string getXPathPath(XmlNode node)
		{
			StringBuilder xpath = new StringBuilder();
			XmlNode xNode = node;
			while(xNode.NodeType != XmlNodeType.Document)
			{
				// a repeated tag is addressed by its key
				XmlAttribute keyAttr = getKeyAttribute(xNode);
				if(keyAttr != null)
					xpath.Insert(0, string.Format("[@{0}=\"{1}\"]", keyAttr.LocalName, keyAttr.Value));
				xpath.Insert(0, "/" + xNode.LocalName);
				xNode = xNode.ParentNode;
			}
			return xpath.ToString();
		}
		private string getTypeName(XmlNode node, string ns)
		{
			string mappingValue = getMappingValue(node);
			string name = mappingValue == null ? node.Name : mappingValue;
			// With an empty namespace the format yields ".Config", and the trim removes the
			// leading dot.
			return string.Format("{0}.{1}", ns, getClsCompliantName(name)).Trim(".".ToCharArray());
		}
		private string getMappingValue(XmlNode node)
		{
			XmlAttribute keyAttr = getKeyAttribute(node);
			return keyAttr == null ? null : keyAttr.Value;
		}
		/// <summary>
		/// Only elements listed in the mapping have a key; if the configured attribute is absent
		/// the first attribute is used instead.
		/// </summary>
		private XmlAttribute getKeyAttribute(XmlNode node)
		{
			// is this node part of our mapping scheme?
			XmlAttribute keyAttr = null;
			if(_keyMapping.ContainsKey(node.Name))
			{
				string keyAttrSelect = "@" + (_keyMapping[node.Name] as TagSetting).KeyAttribute;
				keyAttr = node.SelectSingleNode(keyAttrSelect) as XmlAttribute;
				if(keyAttr == null)
					keyAttr = node.Attributes[0];
			}
			return keyAttr;
		}	
		private string getClsCompliantName(string name)
		{
			// Capitalises the first letter and swaps "." and "*" for their character codes between
			// underscores, so "my.tag" becomes "My_46_tag".
			string cleanName = name.Substring(0,1).ToUpper()+ name.Substring(1);
			cleanName = cleanName.Replace(".", string.Format("_{0}_", (int)Char.Parse(".")));
			cleanName = cleanName.Replace("*", string.Format("_{0}_", (int)Char.Parse("*")));
			return cleanName;
		}
	}
}
