/*
 * Binds Windows Forms controls to values in an XML file, at design time and at run time.
 * XmlBindingManager is an extender that gives every control an XmlDataBinding property. Each
 * XmlBinding pairs a control property with a path into the object exposed by an XmlWrapper, and
 * the bindings are stored in XmlBindingCollection, a typed Hashtable keyed by control. At run time
 * EndInit loads the file, points the wrapper at the chosen root node and calls DataBind; Save
 * writes control values back and saves the document, and Cancel reads the stored values into the
 * controls again. The type converters, the designer verb and the drop-down editor let the property
 * grid and designer-generated code create and edit these settings.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;
using System.Collections;
using System.Reflection;
using System.IO;
using System.Drawing.Design;
using System.Globalization;

namespace XmlBindingManager
{
    #region TagSetting/XmlBinding TypeConverters
    /// <summary>
    /// Lets the property grid show a TagSetting as one editable "tag; attribute" string and as
    /// expandable sub-properties, and lets the designer write it out as a two-argument constructor
    /// call.
    /// </summary>
    public class TagSettingTypeConverter : ExpandableObjectConverter
    {
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
        {
            // we are using a string to define the XmlTag and KeyAttribute
            if (sourceType == typeof(string)) return true;
            // Any other source type is left to ExpandableObjectConverter, which normally accepts
            // only what the base TypeConverter handles.
            return base.CanConvertFrom (context, sourceType);
        }

        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // convert from string to TagSetting
            if (value is string)
            {
                try
                {
                    string val = (string)value;
                    // The text is split on semicolons and only the first two parts are used. For
                    // example, "item; id" gives XmlTag "item" and KeyAttribute "id", and "a;b;c"
                    // drops "c".
                    string[] strs = val.Split(';');
                    TagSetting tag = new TagSetting ();
                    tag.XmlTag = strs[0].Trim();
                    // Input without a semicolon has only one part, so indexing the second part
                    // throws here. The catch block below turns that into the ArgumentException.
                    tag.KeyAttribute = strs[1].Trim();
                    return tag;
                }
                catch
                {
                    // Every failure inside the try block, whatever its cause, reaches the caller
                    // as this one ArgumentException, so the original exception type and message
                    // are lost.
                    throw new ArgumentException("arguments not valid");
                }
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
        {
            // we can convert both to string and instancedescriptor
            if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
                return true;
            // Conversion to string is not listed here because the base TypeConverter already
            // reports string as a supported target.
            return base.CanConvertTo (context, destinationType);
        }

        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (value is TagSetting)
            {
                TagSetting tag = value as TagSetting;
                // The "{0}; {1}" format matches what ConvertFrom parses, so a value survives a
                // round trip through the grid text. For example, XmlTag "item" and KeyAttribute
                // "id" become "item; id".
                if (destinationType == typeof(string))
                    return string.Format("{0}; {1}",tag.XmlTag, tag.KeyAttribute);
                // we need to convert to InstanceDescriptor to make sure that the constructor is called for initialization
                if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
                {

                    object[] args = {tag.XmlTag, tag.KeyAttribute};
                    Type[] Types = {typeof(string), typeof(string)};
                    // This looks up a public TagSetting constructor that takes two strings. The
                    // InstanceDescriptor below depends on that constructor existing with this
                    // parameter order: tag first, then key attribute.
                    ConstructorInfo info = typeof(TagSetting).GetConstructor(Types);
                    // This form of InstanceDescriptor marks the description as complete, so the
                    // serializer emits only the constructor call and no separate property
                    // assignments.
                    return new System.ComponentModel.Design.Serialization.InstanceDescriptor(info, args);
                }
            }
            return base.ConvertTo (context, culture, value, destinationType);
        }
        
        public override bool GetCreateInstanceSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            // we are able to instantiate an object from property settings
            return true;
        }

        /// <summary>
        /// The property grid calls this after a sub-property of the expanded TagSetting is edited,
        /// because GetCreateInstanceSupported returns true. It rebuilds the object from the current
        /// sub-property values instead of changing the old instance.
        /// </summary>
        public override object CreateInstance(System.ComponentModel.ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            // create an instance with the provided arguments
            TagSetting tag = new TagSetting();
            // The dictionary keys are property names, so renaming XmlTag or KeyAttribute on
            // TagSetting would make these lookups return null.
            tag.XmlTag = (string)propertyValues["XmlTag"];
            tag.KeyAttribute = (string)propertyValues["KeyAttribute"];
            return tag;
        }

    }

    /// <summary>
    /// Describes one control binding: the control, the control property to bind (BoundProperty),
    /// and a path into the XML wrapper object (XmlProperty). The attribute routes grid editing and
    /// code generation through XmlBindingTypeConverter.
    /// </summary>
    [TypeConverter(typeof(XmlBindingTypeConverter))]
    public class XmlBinding
    {
        private Control _control;
        private string _controlProperty;
        private string _xmlProperty;

        public XmlBinding()
        {
        }

        /// <summary>
        /// XmlBindingManager.GetXmlDataBinding uses this constructor when it creates a default
        /// binding for a control that has none yet.
        /// </summary>
        public XmlBinding(Control control)
        {
            _control = control;
        }

        /// <summary>
        /// XmlBindingTypeConverter's InstanceDescriptor and the form builder both call this
        /// constructor. It leaves Control unset, and SetXmlDataBinding fills it in.
        /// </summary>
        public XmlBinding(string boundProperty, string xmlProperty)
        {
            _controlProperty = boundProperty;
            _xmlProperty = xmlProperty;
        }

        /// <summary>
        /// This is hidden from the grid because the extender already shows the binding under the
        /// control it belongs to.
        /// </summary>
        [Browsable(false)]
        public Control Control
        {
            get { return _control; }
            set { _control = value; }
        }

        [Description("Property name of the bound property of this control")]
        public string BoundProperty
        {
            get { return _controlProperty; }
            set { _controlProperty = value; }
        }

        /// <summary>
        /// The value is chosen from a drop-down by XmlPropertyEditor, which lists the properties of
        /// the loaded XML object.
        /// </summary>
        [Description("Property name of the xml wrapper object")]
        [Editor(typeof(XmlPropertyEditor),typeof(System.Drawing.Design.UITypeEditor))]
        public string XmlProperty
        {
            get { return _xmlProperty; }
            set { _xmlProperty = value; }
        }
    }

    #endregion

    #region XmlBindingCollection
    /// <summary>
    /// A typed key/value pair that XmlBindingCollection's enumerator hands out. The constructor and
    /// the Key setter reject a null key, but a struct created with default(...) or new
    /// ControlXmlBindingEntry() still starts with a null key.
    /// </summary>
    [Serializable]
    public struct ControlXmlBindingEntry
    {
        private Control _key;
        private XmlBinding _value;

        public ControlXmlBindingEntry(Control key, XmlBinding value)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            _key = key;
            _value = value;
        }

        public Control Key
        {
            get { return _key; }
            set {
                if (value == null)
                    throw new ArgumentNullException("value");

                _key = value; }
        }
        public XmlBinding Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// A null key or value in the DictionaryEntry is skipped and the field keeps its default of
        /// null, because assigning null to Key would throw. A key that is not a Control, or a value
        /// that is not an XmlBinding, throws InvalidCastException at the cast.
        /// </summary>
        public static implicit operator ControlXmlBindingEntry(DictionaryEntry entry)
        {
            ControlXmlBindingEntry pair = new ControlXmlBindingEntry();

            if (entry.Key != null)
                pair.Key = (Control)entry.Key;
            if (entry.Value != null)
                pair.Value = (XmlBinding)entry.Value;

            return pair;
        }

        /// <summary>
        /// The key is copied only when it is set, so an entry made with the default constructor
        /// converts to a DictionaryEntry with a null key instead of failing.
        /// </summary>
        public static implicit operator DictionaryEntry(ControlXmlBindingEntry pair)
        {
            DictionaryEntry entry = new DictionaryEntry();

            if (pair.Key != null)
                entry.Key = pair.Key;

            entry.Value = pair.Value;

            return entry;
        }
    }

    /// <summary>
    /// A dictionary from Control to XmlBinding that wraps one Hashtable and exposes typed members
    /// alongside the non-generic IDictionary ones. The explicit interface members cast their object
    /// arguments and forward to the typed versions.
    /// </summary>
    [Serializable]
    public class XmlBindingCollection : IControlXmlBindingDictionary
    {
        /// <summary>
        /// This holds every binding. The Keys/Values views and all three enumerators read this same
        /// table directly, so changes made through any of them are seen by all the others.
        /// </summary>
        private Hashtable _innerHash;

        /// <summary>
        /// A live, read-only view of the keys. It keeps no copy and asks the owning collection for
        /// its count and contents each time.
        /// </summary>
        [Serializable]
        private sealed class KeyList : IControlCollection
        {
            private XmlBindingCollection _dictionary;

            internal KeyList(XmlBindingCollection dictionary)
            {
                _dictionary = dictionary;
            }


            public int Count
            {
                get
                {
                    return _dictionary.Count;
                }
            }

            public bool IsSynchronized
            {
                get
                {
                    return _dictionary.IsSynchronized;
                }
            }

            public object SyncRoot
            {
                get
                {
                    return _dictionary.SyncRoot;
                    
                }
            }

            /// <summary>
            /// The keys are written in the owning collection's enumeration order, which is the
            /// Hashtable's internal order and not the order in which they were added.
            /// </summary>
            public void CopyTo(Control[] array, int arrayIndex)
            {
                _dictionary.CheckTargetArray(array, arrayIndex);

                foreach (ControlXmlBindingEntry entry in _dictionary)
                {
                    array[arrayIndex++] = entry.Key;
                }
            }

            void ICollection.CopyTo(Array array, int arrayIndex)
            {
                _dictionary.CheckTargetArray(array, arrayIndex);

                // The cast requires the caller's array to actually be a Control[]; an array of
                // another element type throws InvalidCastException here, after CheckTargetArray
                // has already passed.
                CopyTo((Control [])array, arrayIndex);
            }

            public IControlEnumerator GetEnumerator()
            {
                return new KeyEnumerator(_dictionary);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

        }

        [Serializable]
        private sealed class KeyEnumerator : IControlEnumerator
        {
            private readonly IEnumerator _innerEnumerator;

            internal KeyEnumerator(XmlBindingCollection dictionary)
            {
                // This enumerates the Hashtable's own key collection. Because of that, ordinary
                // Hashtable rules apply: changing the collection during enumeration makes MoveNext
                // throw.
                _innerEnumerator = dictionary._innerHash.Keys.GetEnumerator();
            }


            public Control Current
            {
                get { return (Control)_innerEnumerator.Current; }
            }


            object IEnumerator.Current
            {
                get { return _innerEnumerator.Current; }
            }


            public bool MoveNext()
            {
                return _innerEnumerator.MoveNext();
            }


            public void Reset()
            {
                _innerEnumerator.Reset();
            }
        }
    
        /// <summary>
        /// The value-side counterpart of KeyList, with the same live-view behaviour, over the
        /// XmlBinding objects.
        /// </summary>
        [Serializable]
        private sealed class ValueList : IXmlBindingCollection
        {
            private XmlBindingCollection _dictionary;

            internal ValueList(XmlBindingCollection dictionary)
            {
                _dictionary = dictionary;
            }


            public int Count
            {
                get
                {
                    return _dictionary.Count;
                }
            }


            public bool IsSynchronized
            {
                get
                {
                    return _dictionary.IsSynchronized;
                }
            }


            public object SyncRoot
            {
                get
                {
                    return _dictionary.SyncRoot;
                }
            }


            public void CopyTo(XmlBinding[] array, int arrayIndex)
            {
                _dictionary.CheckTargetArray(array, arrayIndex);

                foreach (ControlXmlBindingEntry entry in _dictionary)
                {
                    array[arrayIndex++] = entry.Value;
                }
            }


            void ICollection.CopyTo(Array array, int arrayIndex)
            {
                _dictionary.CheckTargetArray(array, arrayIndex);

                CopyTo((XmlBinding[])array, arrayIndex);
            }


            public IXmlBindingEnumerator GetEnumerator()
            {
                return new ValueEnumerator(_dictionary);
            }
        

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        [Serializable]
        private sealed class ValueEnumerator : IXmlBindingEnumerator
        {
            private readonly IEnumerator _innerEnumerator;

            internal ValueEnumerator(XmlBindingCollection dictionary)
            {
                // This uses the Hashtable's Values collection, which yields items in the same
                // order as Keys, so the nth value belongs to the nth key.
                _innerEnumerator = dictionary._innerHash.Values.GetEnumerator();
            }

            public XmlBinding Current
            {
                get { return (XmlBinding)_innerEnumerator.Current; }
            }

            object IEnumerator.Current
            {
                get { return _innerEnumerator.Current; }
            }

            public bool MoveNext()
            {
                return _innerEnumerator.MoveNext();
            }

            public void Reset()
            {
                _innerEnumerator.Reset();
            }
        }
    
        /// <summary>
        /// The typed dictionary enumerator behind foreach over the collection. Each Current or
        /// Entry call builds a new ControlXmlBindingEntry from the Hashtable's current key and
        /// value.
        /// </summary>
        private sealed class Enumerator : IControlXmlBindingEnumerator
        {
            private readonly IDictionaryEnumerator _innerEnumerator;

            internal Enumerator(XmlBindingCollection dictionary)
            {
                _innerEnumerator = dictionary._innerHash.GetEnumerator();
            }

            public ControlXmlBindingEntry Current
            {
                // This goes through the ControlXmlBindingEntry constructor, which would throw on a
                // null key. Hashtable keys are never null, so that case does not arise here.
                get { return new ControlXmlBindingEntry(Key, Value); }
            }


            object IEnumerator.Current
            {
                // Untyped callers get a boxed DictionaryEntry from the Hashtable, not a
                // ControlXmlBindingEntry. The implicit conversions in that struct link the two
                // forms.
                get { return _innerEnumerator.Current; }
            }


            public ControlXmlBindingEntry Entry
            {
                get { return new ControlXmlBindingEntry(Key, Value); }
            }


            DictionaryEntry IDictionaryEnumerator.Entry
            {
                get { return _innerEnumerator.Entry; }
            }


            public Control Key
            {
                get { return (Control)_innerEnumerator.Key; }
            }


            object IDictionaryEnumerator.Key
            {
                get { return _innerEnumerator.Key; }
            }


            public XmlBinding Value
            {
                get { return (XmlBinding)_innerEnumerator.Value; }
            }


            object IDictionaryEnumerator.Value
            {
                get { return _innerEnumerator.Value; }
            }


            public bool MoveNext()
            {
                return _innerEnumerator.MoveNext();
            }


            public void Reset()
            {
                _innerEnumerator.Reset();
            }
        }
    
        /// <summary>
        /// These views are created on the first request to Keys or Values and reused after that.
        /// </summary>
        private KeyList _keyList;
        private ValueList _valueList;
    
        private enum Tag
        {
            Default = 0
        }

        /// <summary>
        /// This constructor leaves _innerHash null. Clone and Synchronized call it and then assign
        /// the table themselves, which avoids building a Hashtable only to replace it.
        /// </summary>
        private XmlBindingCollection(Tag tag)
        {

        }

        public XmlBindingCollection()
        {
            _innerHash = new Hashtable();
        }

        public XmlBindingCollection(IHashCodeProvider provider, IComparer comparer)
        {
            _innerHash = new Hashtable(provider, comparer);
        }

        public XmlBindingCollection(int capacity)
        {
            _innerHash = new Hashtable(capacity);
        }

        public XmlBindingCollection(int capacity, IHashCodeProvider provider, IComparer comparer)
        {
            _innerHash = new Hashtable(capacity, provider, comparer);
        }

        public XmlBindingCollection(int capacity, float loadFactor)
        {
            _innerHash = new Hashtable(capacity, loadFactor);
        }

        public XmlBindingCollection(int capacity, float loadFactor, IHashCodeProvider provider, IComparer comparer)
        {
            _innerHash = new Hashtable(capacity, loadFactor, provider, comparer);
        }

        /// <summary>
        /// This copies the key/value pairs into a new Hashtable, so adding or removing entries
        /// later does not affect the source. Both collections still refer to the same XmlBinding
        /// objects.
        /// </summary>
        public XmlBindingCollection(XmlBindingCollection dictionary)
        {
            if (dictionary == null)
                throw new ArgumentNullException("dictionary");

            _innerHash = new Hashtable(dictionary._innerHash);
        }

        public XmlBindingCollection(IDictionary dictionary)
        {
            _innerHash = new Hashtable(dictionary);
        }

        public XmlBindingCollection(IDictionary dictionary, IHashCodeProvider provider, IComparer comparer)
        {
            _innerHash = new Hashtable(dictionary, provider, comparer);
        }

        public XmlBindingCollection(IDictionary dictionary, float loadFactor)
        {
            _innerHash = new Hashtable(dictionary, loadFactor);
        }

        public XmlBindingCollection(IDictionary dictionary, float loadFactor,
                                    IHashCodeProvider provider, IComparer comparer)
        {
            _innerHash = new Hashtable(dictionary, loadFactor, provider, comparer);
        }


        public int Count
        {
            get { return _innerHash.Count; }
        }


        public bool IsFixedSize
        {
            get { return _innerHash.IsFixedSize; }
        }


        public bool IsReadOnly
        {
            get { return _innerHash.IsReadOnly; }
        }

        /// <summary>
        /// The getter returns null for a control with no entry. The setter adds a new entry or
        /// replaces an existing one, so it never throws on a duplicate key.
        /// </summary>
        public XmlBinding this[Control key]
        {
            get { return (XmlBinding)_innerHash[key];}
            set { _innerHash[key] = value;}
        }


        object IDictionary.this[Object key]
        {
            get { return this[(Control)key]; }
            set { this[(Control)key] = (XmlBinding)value; }
        }


        public IControlCollection Keys
        {
            get
            {
                if (_keyList == null)
                    _keyList = new KeyList(this);

                return _keyList;
            }
        }


        ICollection IDictionary.Keys
        {
            get { return Keys; }
        }


        public bool IsSynchronized
        {
            get
            {
                return _innerHash.IsSynchronized;
            }
        }


        public Object SyncRoot
        {
            get
            {
                return _innerHash.SyncRoot;
            }
        }


        /// <summary>
        /// Unlike the indexer, Hashtable.Add throws ArgumentException when the control is already a
        /// key, and ArgumentNullException for a null key.
        /// </summary>
        public void Add(Control key, XmlBinding value)
        {
            _innerHash.Add(key, value);
        }


        void IDictionary.Add(Object key, Object value)
        {
            Add((Control)key, (XmlBinding)value);
        }


        public void Clear()
        {
            _innerHash.Clear();
        }


        /// <summary>
        /// Hashtable.Clone is shallow. The copy gets its own table, but the Control keys and
        /// XmlBinding values are the same objects as in the original.
        /// </summary>
        public Object Clone()
        {
            XmlBindingCollection newDictionary = new XmlBindingCollection(Tag.Default);

            newDictionary._innerHash = (Hashtable)_innerHash.Clone();

            return newDictionary;
        }


        public bool Contains(Control key)
        {
            return _innerHash.Contains(key);
        }


        bool IDictionary.Contains(Object key)
        {
            return Contains((Control)key);
        }


        public bool ContainsKey(Control key)
        {
            return _innerHash.ContainsKey(key);
        }


        /// <summary>
        /// XmlBinding does not override Equals, so this finds only the same instance, not an
        /// equal-looking binding. It scans every entry.
        /// </summary>
        public bool ContainsValue(XmlBinding value)
        {
            return _innerHash.ContainsValue(value);
        }


        /// <summary>
        /// The order matches the enumerator's order. CheckTargetArray first makes sure every entry
        /// fits, so the loop never writes past the end of the array.
        /// </summary>
        public void CopyTo(ControlXmlBindingEntry[] array, int arrayIndex)
        {
            CheckTargetArray(array, arrayIndex);

            foreach (ControlXmlBindingEntry entry in this)
            {
                array[arrayIndex++] = entry;
            }
        }


        void ICollection.CopyTo(Array array, int arrayIndex)
        {
            CheckTargetArray(array, arrayIndex);
            // As in the key and value views, the array must really be a ControlXmlBindingEntry[];
            // for any other element type the cast fails.
            CopyTo((ControlXmlBindingEntry[])array, arrayIndex);
        }
    

        public virtual IXmlBindingCollection Values
        {
            get
            {
                if (_valueList == null)
                    _valueList = new ValueList(this);

                return _valueList; 
            }
        }

        ICollection IDictionary.Values
        {
            get { return Values; }
        }

        public IControlXmlBindingEnumerator GetEnumerator()
        {
            return new Enumerator(this);
        }


        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            return GetEnumerator();
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }


        public void Remove(Control key)
        {
            _innerHash.Remove(key);
        }


        void IDictionary.Remove(Object key)
        {
            Remove((Control)key);
        }
    

        /// <summary>
        /// The new collection wraps Hashtable's thread-safe wrapper around the same underlying
        /// table. Entries written through either instance therefore appear in both.
        /// </summary>
        public static XmlBindingCollection Synchronized(XmlBindingCollection dictionary)
        {
            if (dictionary == null)
                throw new ArgumentNullException("dictionary");

            XmlBindingCollection newDictionary = new XmlBindingCollection(Tag.Default);

            newDictionary._innerHash = Hashtable.Synchronized(dictionary._innerHash);

            return newDictionary;
        }

        /// <summary>
        /// Shared by all CopyTo methods. For example, with 3 entries and a 5-slot array, index 2
        /// passes (3 &gt; 5 - 2 is false), while index 3 fails the size check (3 &gt; 2).
        /// </summary>
        private void CheckTargetArray(Array array, int arrayIndex)
        {
            if (array == null)
                throw new ArgumentNullException("array");
            if (array.Rank > 1)
                throw new ArgumentException("Argument cannot be multidimensional.",
                                            "array");
            if (arrayIndex < 0)
                throw new ArgumentOutOfRangeException(
                                            "arrayIndex",
                                            arrayIndex,
                                            "Argument cannot be negative.");
            // This check is made before the size check, so an index equal to the array length is
            // rejected even when the collection is empty.
            if (arrayIndex >= array.Length)
                throw new ArgumentException(
                                        "Argument must be less than array length.",
                                        "arrayIndex");
            if (_innerHash.Count > array.Length - arrayIndex)
                throw new ArgumentException(
                                        "Argument section must be large enough for collection.",
                                        "array");
        }


    }

    #endregion

    #region XmlBindingManager
    /// <summary>
    /// The ProvideProperty attribute, together with GetXmlDataBinding and SetXmlDataBinding, adds
    /// an XmlDataBinding property to every Control on the design surface. Designer verbs come from
    /// XmlBindingManagerDesigner.
    /// </summary>
    [ProvideProperty("XmlDataBinding", typeof(System.Windows.Forms.Control))]
    [ToolboxBitmap(typeof(XmlBindingManager), "xml.bmp")]
    [Designer(typeof(XmlBindingManagerDesigner))]
    public class XmlBindingManager : System.ComponentModel.Component, IExtenderProvider, ISupportInitialize
    {
        private string _filename;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Maps each extended control to its binding. GetXmlDataBinding fills it with defaults when
        /// the grid reads a control, and DataBind, Save and Cancel walk its values.
        /// </summary>
        private XmlBindingCollection _bindingCollection = new XmlBindingCollection();
        private TagSettingCollection _tagSettings = new TagSettingCollection();
        private string _nodeName = null;
        /// <summary>
        /// Both the wrapper and the document stay null until Initialize runs. Save uses _xmlDoc
        /// being null to detect that Initialize has not been called.
        /// </summary>
        private XmlWrapper _wrapper = null;
        private XmlDocument _xmlDoc = null;
        private Control _parent = null;

        /// <summary>
        /// Being added to the container means the form's components container disposes this manager
        /// together with the form.
        /// </summary>
        public XmlBindingManager (IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);
            
            InitializeComponent();
        }

        public XmlBindingManager ()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose (bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose (disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        /// <summary>
        /// With Content visibility the designer serializes the collection's items into the existing
        /// instance, so the property needs no setter.
        /// </summary>
        [Category("Xml")]
        [Description("Define unique key attributes for xml tags with multiple occurrences")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TagSettingCollection TagSettings
        {
            get { return _tagSettings; }
        }
            
        [Description("Name of the node to act as root node. If not defined the document's root node will be used")]
        [Category("Xml")]
        public string Node
        {
            get { return _nodeName; }
            set { _nodeName = value; }
        }

        [Description("Xml file to parse")]
        [Category("Xml")]
        [Editor(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Filename
        {
            get { return _filename; }
            set { _filename = value; }
        }

        [Browsable(false)]
        public XmlWrapper XmlWrapper
        {
            get { return _wrapper; }
        }

        /// <summary>
        /// This is the control that receives the generated rows when the form builder verb runs.
        /// </summary>
        [Browsable(false)]
        public Control Parent
        {
            get
            {
                // At design time, if no parent has been set, the designer's root component,
                // normally the form being edited, is used and remembered.
                if (_parent == null && base.DesignMode)
                {
                    IDesignerHost host = this.GetService(typeof(IDesignerHost)) as IDesignerHost ;
                    if (host != null)
                    {
                        _parent = host.RootComponent as Control;
                    }
                }
                return _parent;
                
            }
            // The setter only works at run time and only once. Later assignments, and every
            // assignment in design mode, are ignored silently.
            set {
                // we won't accept the parent if it is already defined
                if (!base.DesignMode) 
                    if (_parent == null)
                        _parent = value; 
            }
        }

        #region IExtenderProvider Members

        public bool CanExtend(object extendee)
        {
            return extendee is Control;
        }

        /// <summary>
        /// The designer calls this by naming convention to decide whether to write the extender
        /// property. Default bindings from GetXmlDataBinding have no XmlProperty, so they are never
        /// written.
        /// </summary>
        private bool ShouldSerializeXmlDataBinding(Control extendee)
        {
            // do we have anything to serialize?
            XmlBinding binding = _bindingCollection[extendee];
            if (binding == null)
                return false;

            return binding.XmlProperty != null && binding.BoundProperty != null && 
                        binding.XmlProperty != "" && binding.BoundProperty != "";
        }

        /// <summary>
        /// Reading the property is enough to create and store a binding, so every control the grid
        /// shows ends up in _bindingCollection. CheckBoxes default to "Checked" and all other
        /// controls to "Text".
        /// </summary>
        [Description("Define databinding on XML")]
        [Category("Data")]
        public XmlBinding GetXmlDataBinding(Control extendee)
        {
            XmlBinding info;
            if (_bindingCollection.ContainsKey(extendee))
                return _bindingCollection[extendee];

            // this is the default
            info = new XmlBinding(extendee);
            info.BoundProperty = extendee is CheckBox ? "Checked" : "Text";
            _bindingCollection[extendee] = info;
            return info;

        }

        /// <summary>
        /// Control is set first so that a binding from a converter or the form builder refers back
        /// to the control it extends. A binding missing either property name is dropped, which
        /// removes the control from DataBind, Save and Cancel.
        /// </summary>
        public void SetXmlDataBinding(Control extendee, object value)
        {
            XmlBinding val = value as XmlBinding;
            val.Control = extendee;
            // if either xml property or bound property is null we remove the binding
            if (val.BoundProperty == null || val.XmlProperty == null)
                _bindingCollection.Remove(extendee);
            // only update value if we know it
            else if (_bindingCollection.ContainsKey(extendee))
                _bindingCollection[extendee] = val;
            // else create a new item
            else
                _bindingCollection.Add(extendee, val);
        }
        #endregion
        #region ISupportInitialize Members

        /// <summary>
        /// Must run before DataBind, Save or Cancel. It replaces any earlier wrapper and document,
        /// so calling it again reloads the file from disk.
        /// </summary>
        public void Initialize()
        {
            _wrapper = new XmlWrapper();
            _xmlDoc = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities referenced by the
            // file.
            _xmlDoc.XmlResolver = null;

            // load and parse the xml file
            _xmlDoc.Load(_filename);

            // get the position of the document's "root node". if nodename is null or empty we load the root node of the document
            if (_nodeName == null || _nodeName == "")
                _wrapper.Node = _xmlDoc.DocumentElement;

            // load the node matching the provided node name
            else
                _wrapper.Node = _xmlDoc.SelectSingleNode("//" + _nodeName);

            // Both a missing named node and a document without a root element end here. The
            // exception propagates out of EndInit or out of the design-time editor and verb.
            if (_wrapper.Node == null)
                throw new ArgumentException(string.Format("{0} is not a valid node", _nodeName));

            // copy the hash table over to the wrapper
            foreach(TagSetting tag in _tagSettings)
            {
                // Each TagSetting is registered under its XmlTag before the wrapper is
                // initialized, so the wrapper's Initialize sees the complete key mapping.
                _wrapper.KeyMapping.Add(tag.XmlTag, tag);
            }
            _wrapper.Initialize();
        }
        
        public void Save()
        {
            Save(_filename);
        }

        public void Save(string filename)
        {
            // This depends on Initialize having run. Each control also needs the binding DataBind
            // created for its BoundProperty, because the indexer below looks that binding up by
            // property name.
            if (_xmlDoc == null)
                throw new InvalidOperationException("XmlBindingManager not initialized");
            
            // write the controls' values, the focused one's included, into the xml object
            foreach (XmlBinding binding in _bindingCollection.Values)
                binding.Control.DataBindings[binding.BoundProperty].WriteValue();
            // The document is written only after every control has pushed its value, so the saved
            // file includes edits that have not yet been committed, such as text in a control that
            // still has focus.
            _xmlDoc.Save(filename);
        }
        

        /// <summary>
        /// Discards edits that Save has not written yet. The values come from the wrapper object in
        /// memory, not from the file on disk.
        /// </summary>
        public void Cancel()
        {
            // read the xml object's values back into the controls
            foreach (XmlBinding binding in _bindingCollection.Values)
                binding.Control.DataBindings[binding.BoundProperty].ReadValue();

        }

        public void DataBind()
        {
            // databinding is only done on runtime
            if (!base.DesignMode)
            {
                // Clearing first prevents a duplicate binding on the same property when DataBind
                // runs twice. It also removes any bindings on the control that this manager did
                // not create.
                foreach (XmlBinding binding in _bindingCollection.Values) {
                    // clear all previous defined bindings on this control
                    binding.Control.DataBindings.Clear();
                    // create the bindings
                    binding.Control.DataBindings.Add(binding.BoundProperty,_wrapper.BoundObject, binding.XmlProperty);
                }
            }
        }	
        
        /// <summary>
        /// The namespace part is cut off at the first dot of the full type name. For example,
        /// "Data.Root" gives "Root" and "A.B.C" gives "B.C"; a name with no dot gets index -1 and
        /// is returned unchanged.
        /// </summary>
        public string GetXmlPropertyName(object xmlObject)
        {
            string fullname = xmlObject.GetType().FullName;
            int index = fullname.IndexOf(".");
            return fullname.Substring(index+1);
        }

        public void BeginInit()
        {
        }

        /// <summary>
        /// The designer-generated InitializeComponent calls this after all properties are assigned.
        /// That is why loading and binding wait until here: Filename, Node and the bindings are all
        /// known by then.
        /// </summary>
        public void EndInit()
        {
            // load and bind the xml file at runtime only
            if (_filename != null && File.Exists(_filename) && !base.DesignMode)
            {
                Initialize();
                DataBind();
            }
        }
	    		
        #endregion
    }
    #endregion

    #region designer
    /// <summary>
    /// Adds a "Build form" verb to the manager's context menu. The verb loads the XML at design
    /// time and generates a label and a bound text box for each string value it finds.
    /// </summary>
    class XmlBindingManagerDesigner : System.ComponentModel.Design.ComponentDesigner
    {
        
        private XmlBindingManager _mgr;

        public override void Initialize (IComponent component)
        {
            base.Initialize (component);
            _mgr = component as XmlBindingManager;


        }

        /// <summary>
        /// A new collection with one verb is built each time the designer asks for the verbs.
        /// </summary>
        public override System.ComponentModel.Design.DesignerVerbCollection Verbs
        {
            get
            {
                System.ComponentModel.Design.DesignerVerbCollection verbs = new System.ComponentModel.Design.DesignerVerbCollection();
                System.ComponentModel.Design.DesignerVerb verb;
                verb = new System.ComponentModel.Design.DesignerVerb("Build form", new EventHandler(FormBuilderClicked));
                verbs.Add(verb);
                return verbs;
            }
        }

        private void FormBuilderClicked(object sender, EventArgs args)
        {
            IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));
            // The XML file is loaded at design time so that the wrapper's bound object can be
            // inspected. An invalid Filename or Node throws out of the verb.
            _mgr.Initialize();
            // the rows go below the controls that the form already has
            int top = 12;
            // For example, existing controls with bottoms at 40 and 75 give a start of 87. With no
            // controls the rows start at 12.
            foreach (Control control in _mgr.Parent.Controls)
                top = Math.Max(top, control.Bottom + 12);
            AddRows(host, _mgr.XmlWrapper.BoundObject, ref top);
        }

        // a label and a bound text box for each string property of the xml object, row by row
        private void AddRows(IDesignerHost host, object xmlObject, ref int top)
        {
            // Each property value is read from the wrapper. Non-string values are treated as
            // nested XML objects and walked recursively, and null values are skipped.
            XmlWrapper wrapper = _mgr.XmlWrapper;
            foreach (string property in wrapper.GetProperties(xmlObject))
            {
                object value = wrapper.GetPropertyValue(xmlObject, property);
                if (!(value is string))
                {
                    if (value != null)
                        AddRows(host, value, ref top);
                    continue;
                }
                // The path is the object's type name with the namespace removed, plus the property
                // name, for example "Root.Name". It is used both as the label text and as the
                // binding's XmlProperty.
                string path = _mgr.GetXmlPropertyName(xmlObject) + "." + property;
                // Creating the controls through the designer host makes them real components on
                // the design surface, so they are named, sited and written into the form's code.
                Label label = (Label)host.CreateComponent(typeof(Label));
                label.Text = path;
                label.SetBounds(12, top + 3, 150, 20);
                TextBox textBox = (TextBox)host.CreateComponent(typeof(TextBox));
                textBox.SetBounds(170, top, 200, 20);
                _mgr.Parent.Controls.Add(label);
                _mgr.Parent.Controls.Add(textBox);
                // Going through SetXmlDataBinding sets the binding's Control and stores it, the
                // same as editing the extender property by hand.
                _mgr.SetXmlDataBinding(textBox, new XmlBinding("Text", path));
                // Each row is 26 pixels high, so the next label and text box sit directly below
                // this pair without overlapping it.
                top += 26;
            }
        }
    }
    #endregion

    #region editor
    /// <summary>
    /// Shows an XmlBinding as "BoundProperty &lt;-&gt; XmlProperty" in the grid and writes it as a
    /// call to XmlBinding's two-string constructor.
    /// </summary>
    public class XmlBindingTypeConverter : ExpandableObjectConverter
    {
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
        {
            // we are using a string to define the bound property and the xml property
            if (sourceType == typeof(string)) return true;
            return base.CanConvertFrom (context, sourceType);
        }

        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // convert from string to XmlBinding
            if (value is string)
            {
                try
                {
                    // The arrow is turned into a pipe before splitting. "Text <-> Root.Name"
                    // becomes "Text " and " Root.Name", which are then trimmed. A pipe typed
                    // directly in the text splits the same way.
                    string val = ((string)value).Replace("<->", "|");
                    string[] strs = val.Split('|');
                    XmlBinding binding = new XmlBinding();
                    binding.BoundProperty = strs[0].Trim();
                    // Text without an arrow sets only BoundProperty and leaves XmlProperty null.
                    // SetXmlDataBinding then removes the control's binding.
                    if (strs.Length > 1)
                        binding.XmlProperty = strs[1].Trim();
                    return binding;
                }
                catch
                {
                    throw new ArgumentException("arguments not valid");
                }
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
        {
            // we can convert both to string and instancedescriptor
            if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
                return true;
            return base.CanConvertTo (context, destinationType);
        }

        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (value is XmlBinding)
            {
                XmlBinding binding = value as XmlBinding;
                if (destinationType == typeof(string))
                    return string.Format("{0} <-> {1}",binding.BoundProperty, binding.XmlProperty);
                // we need to convert to InstanceDescriptor to make sure that the constructor is called for initialization
                if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
                {

                    object[] args = {binding.BoundProperty, binding.XmlProperty};
                    Type[] Types = {typeof(string), typeof(string)};
                    ConstructorInfo info = typeof(XmlBinding).GetConstructor(Types);
                    // Passing false marks the description as incomplete, so the serializer may
                    // also write property assignments after the constructor call.
                    return new System.ComponentModel.Design.Serialization.InstanceDescriptor(info, args, false);
                }
            }
            return base.ConvertTo (context, culture, value, destinationType);
        }
        
        public override bool GetCreateInstanceSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            // we are able to instantiate an object from property settings
            return true;
        }

        /// <summary>
        /// Rebuilds the binding when BoundProperty or XmlProperty is edited as a sub-property. The
        /// new instance has no Control until SetXmlDataBinding assigns it.
        /// </summary>
        public override object CreateInstance(System.ComponentModel.ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            // create an instance with the provided arguments
            XmlBinding binding = new XmlBinding();
            binding.BoundProperty = (string)propertyValues["BoundProperty"];
            binding.XmlProperty = (string)propertyValues["XmlProperty"];
            return binding;
        }
    }

    #endregion

    #region widgets
    /// <summary>
    /// The drop-down editor for XmlBinding.XmlProperty. It loads the XML through the form's manager
    /// and lets the user pick a property of the resulting object.
    /// </summary>
    public class XmlPropertyEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            // The drop-down style is used only when the grid supplies a context. Without a context
            // the editor falls back to the base UITypeEditor behaviour.
            if (context != null)
                return UITypeEditorEditStyle.DropDown;
            return base.GetEditStyle (context);
        }
        
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            System.Windows.Forms.Design.IWindowsFormsEditorService svc = provider.GetService (typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as System.Windows.Forms.Design.IWindowsFormsEditorService;
            if (svc != null)
            {
                object xmlObject = null;
                // try to find the xmlbindingmanager
                foreach(System.ComponentModel.Component component in context.Container.Components)
                    if (component is XmlBindingManager)
                    {
                        XmlBindingManager mgr = (XmlBindingManager)component;
                        // The first manager found in the container is initialized again, which
                        // reloads its file each time the drop-down opens. If no manager exists,
                        // xmlObject stays null when it reaches the explorer.
                        mgr.Initialize();
                        xmlObject = mgr.XmlWrapper.BoundObject;
                        break;
                    }
                PropertyExplorer explorer = new PropertyExplorer(svc);
                explorer.Object = xmlObject;
                explorer.ShowProperties();
                // DropDownControl blocks until the drop-down closes, so SelectedProperty below
                // holds the user's choice.
                svc.DropDownControl(explorer);
                // Whatever the explorer reports as selected becomes the new XmlProperty value.
                return explorer.SelectedProperty;
            }
            return base.EditValue (context, provider, value);
        }
    }
    #endregion
}
