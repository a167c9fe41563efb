/*
 * Tests the model parts on their own. XmlWrapper is built over an in-memory document and read and
 * written by XPath and by object path. The TagSetting and XmlBinding converters are checked
 * through the round trips a designer makes between text, generated code and property values. The
 * last test covers XmlBindingCollection copying its entries.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace XmlBindingManager.Tests
{
    public class PartsTests
    {
        /// <summary>
        /// Mapping add to its key attribute lets repeated add elements be named by key. KeyMapping
        /// is filled before Initialize runs.
        /// </summary>
        static XmlWrapper Wrap(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            var wrapper = new XmlWrapper(doc.DocumentElement);
            wrapper.KeyMapping.Add("add", new TagSetting("add", "key"));
            wrapper.Initialize();
            return wrapper;
        }

        [Fact]
        public void XmlWrapperReadsAndWritesThroughItsObject()
        {
            var wrapper = Wrap("<c><db server=\"h\" /><n><b />x</n><s><add key=\"t\" value=\"1\" /></s></c>");
            Assert.Equal("h", wrapper.GetValue("/c/db/@server"));
            // A missing attribute reads as an empty string, not null.
            Assert.Equal("", wrapper.GetValue("/c/db/@none"));

            // Object paths on the wrapper begin at the root element, C.Db, while the manager's
            // path for the same object starts below it.
            object db = wrapper.GetObject("C.Db");
            Assert.Equal(new[] { "Server" }, wrapper.GetProperties(db));
            wrapper.SetValue("/c/db/@server", "k");
            // A write through XPath shows through the object, so both read the same document.
            Assert.Equal("k", wrapper.GetPropertyValue(db, "Server"));

            // The add element is reached by its key value t as T, and its manager path is S.T.
            object t = wrapper.GetObject("T");
            Assert.Equal("1", wrapper.GetPropertyStringValue(t, "Value"));
            Assert.Equal("S.T", new XmlBindingManager().GetXmlPropertyName(t));
            // An unknown path gives null, while an unknown property name throws.
            Assert.Null(wrapper.GetObject("Nothing"));
            Assert.Throws<ArgumentException>(() => wrapper.GetPropertyValue(db, "Port"));
        }

        [Fact]
        public void TagSettingConverter()
        {
            var converter = TypeDescriptor.GetConverter(typeof(TagSetting));
            // Spaces around the semicolon are trimmed, and writing puts one space after it.
            var tag = (TagSetting)converter.ConvertFrom("server ; name");
            Assert.Equal("server", tag.XmlTag);
            Assert.Equal("name", tag.KeyAttribute);
            Assert.Equal("server; name", converter.ConvertToString(tag));

            // An InstanceDescriptor is what code serialization emits; invoking it must rebuild an
            // equal setting.
            var made = (TagSetting)((InstanceDescriptor)converter.ConvertTo(tag, typeof(InstanceDescriptor))).Invoke();
            Assert.Equal("server", made.XmlTag);
            Assert.Equal("name", made.KeyAttribute);

            // CreateInstance builds a setting from a table of property values keyed by property
            // name.
            made = (TagSetting)converter.CreateInstance(new Hashtable { { "XmlTag", "add" }, { "KeyAttribute", "key" } });
            Assert.Equal("add", made.XmlTag);
            Assert.Equal("key", made.KeyAttribute);

            // Text without the semicolon and key attribute is refused.
            Assert.Throws<ArgumentException>(() => converter.ConvertFrom("server"));
        }

        [Fact]
        public void XmlBindingConverter()
        {
            var converter = TypeDescriptor.GetConverter(typeof(XmlBinding));
            // The bound property sits left of <-> and the XML path right of it.
            var binding = (XmlBinding)converter.ConvertFrom("Text <-> Database.Server");
            Assert.Equal("Text", binding.BoundProperty);
            Assert.Equal("Database.Server", binding.XmlProperty);
            Assert.Equal("Text <-> Database.Server", converter.ConvertToString(binding));

            var made = (XmlBinding)((InstanceDescriptor)converter.ConvertTo(binding, typeof(InstanceDescriptor))).Invoke();
            Assert.Equal("Text", made.BoundProperty);
            Assert.Equal("Database.Server", made.XmlProperty);

            made = (XmlBinding)converter.CreateInstance(new Hashtable { { "BoundProperty", "Checked" }, { "XmlProperty", "Logging.Enabled" } });
            Assert.Equal("Checked", made.BoundProperty);
            Assert.Equal("Logging.Enabled", made.XmlProperty);
        }

        [Fact]
        public void XmlBindingCollectionCopiesItsEntries()
        {
            var collection = new XmlBindingCollection();
            var box = new TextBox();
            var binding = new XmlBinding("Text", "User.Text");
            collection.Add(box, binding);
            var entries = new ControlXmlBindingEntry[2];
            // Copying starts at index 1, leaving slot 0 unset, and keeps the same control and
            // binding objects.
            collection.CopyTo(entries, 1);
            Assert.Same(box, entries[1].Key);
            Assert.Same(binding, entries[1].Value);
        }
    }
}
