/*
 * Runs XmlBindingManager against a temporary settings file that the constructor writes fresh for
 * each test. Bind sets the manager up between BeginInit and EndInit and binds controls on a form.
 * Each test then checks the controls' values, or calls Save and reads the file back through Saved
 * with XPath. The assembly attribute makes the tests run one at a time.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XmlBindingManager.Tests
{
    // the manager as a form's InitializeComponent joins it
    public class BindingTests : IDisposable
    {
        /// <summary>
        /// The server and host elements repeat their tags, so paths reach them only through the
        /// TagSettings keyed on name. For example, Servers.B.Opt.V leads to the opt under the
        /// server named b.
        /// </summary>
        const string Settings = @"<configuration>
  <database server=""localhost"" port=""5432"" />
  <user>guest</user>
  <servers>
    <server name=""a""><opt v=""x"" /></server>
    <server name=""b""><opt v=""y"" /></server>
  </servers>
  <hosts>
    <host name=""a"">host-a</host>
    <host name=""b"">host-b</host>
  </hosts>
  <logging enabled=""true"" />
</configuration>";

        readonly string _file = Path.GetTempFileName();
        readonly Form _form = new Form();

        public BindingTests()
        {
            File.WriteAllText(_file, Settings);
        }

        /// <summary>
        /// Each test gets its own file and form, and both are dropped here.
        /// </summary>
        public void Dispose()
        {
            _form.Dispose();
            File.Delete(_file);
        }

        /// <summary>
        /// controlsAndPaths alternates a control and its XML path. CheckBoxes bind Checked and
        /// every other control binds Text. All settings and bindings are made before EndInit, so
        /// every control is already on the form when initialization finishes.
        /// </summary>
        XmlBindingManager Bind(string node, params object[] controlsAndPaths)
        {
            var manager = new XmlBindingManager(new System.ComponentModel.Container());
            manager.BeginInit();
            manager.Filename = _file;
            manager.Parent = _form;
            manager.Node = node;
            manager.TagSettings.Add(new TagSetting("server", "name"));
            manager.TagSettings.Add(new TagSetting("host", "name"));
            // The loop steps by two; an odd count would fail on the index i + 1.
            for (int i = 0; i < controlsAndPaths.Length; i += 2)
            {
                var control = (Control)controlsAndPaths[i];
                _form.Controls.Add(control);
                manager.SetXmlDataBinding(control, new XmlBinding(control is CheckBox ? "Checked" : "Text", (string)controlsAndPaths[i + 1]));
            }
            manager.EndInit();
            return manager;
        }

        string Saved(string xpath)
        {
            var doc = new XmlDocument();
            doc.Load(_file);
            // For an attribute, InnerText is its value. An XPath that matches nothing yields null,
            // and reading InnerText on it fails.
            return doc.SelectSingleNode(xpath).InnerText;
        }

        [Fact]
        public void ControlsShowTheFilesValues()
        {
            TextBox server = new TextBox(), user = new TextBox();
            var logging = new CheckBox();
            // Paths use capitalized element and attribute names, and an element's own text is
            // reached as Text, as in User.Text.
            Bind(null, server, "Database.Server", user, "User.Text", logging, "Logging.Enabled");
            Assert.Equal("localhost", server.Text);
            Assert.Equal("guest", user.Text);
            Assert.True(logging.Checked);
        }

        [Fact]
        public void TagSettingsTellRepeatedTagsApart()
        {
            TextBox name = new TextBox(), text = new TextBox(), opt = new TextBox();
            var manager = Bind(null, name, "Servers.B.Name", text, "Hosts.B.Text", opt, "Servers.B.Opt.V");
            Assert.Equal("b", name.Text);
            Assert.Equal("host-b", text.Text);
            Assert.Equal("y", opt.Text);
            // Showing the form creates the controls' handles before they are edited.
            _form.Show();
            opt.Text = "z";
            manager.Save();
            // The other server's opt is read as well, to show that the edit reached only the
            // element keyed b.
            Assert.Equal("x", Saved("//server[@name='a']/opt/@v"));
            Assert.Equal("z", Saved("//server[@name='b']/opt/@v"));
        }

        [Fact]
        public void NodePicksTheRootElement()
        {
            var opt = new TextBox();
            Bind("servers", opt, "B.Opt.V");
            Assert.Equal("y", opt.Text);
        }

        [Fact]
        public void SaveWritesEditsIncludingTheFocusedBox()
        {
            TextBox server = new TextBox(), port = new TextBox();
            var manager = Bind(null, server, "Database.Server", port, "Database.Port");
            _form.Show();
            // Focus moves between the boxes so that one edited box has lost focus and the other
            // still holds it when Save runs; both edits must reach the file.
            port.Focus();
            port.Text = "6543";
            server.Focus();
            server.Text = "dbhost";
            manager.Save();
            Assert.Equal("6543", Saved("//database/@port"));
            Assert.Equal("dbhost", Saved("//database/@server"));
        }

        [Fact]
        public void CancelRestoresTheXmlsValue()
        {
            var user = new TextBox();
            var manager = Bind(null, user, "User.Text");
            _form.Show();
            user.Focus();
            user.Text = "nobody";
            // Cancel runs while the edited box still has focus, and the box must show the file's
            // value again.
            manager.Cancel();
            Assert.Equal("guest", user.Text);
        }

        [Fact]
        public void MissingFileBindsNothing()
        {
            // With the file gone, the manager is left without an XmlWrapper, adds no bindings and
            // refuses Save.
            File.Delete(_file);
            var server = new TextBox();
            var manager = Bind(null, server, "Database.Server");
            Assert.Null(manager.XmlWrapper);
            Assert.Empty(server.DataBindings);
            Assert.Throws<InvalidOperationException>(() => manager.Save());
        }

        [Fact]
        public void MissingNodeIsRefused()
        {
            // No controls are bound here; the Node name alone, absent from the file, makes
            // initialization throw.
            Assert.Throws<ArgumentException>(() => Bind("nowhere"));
        }

        [Fact]
        public void RepeatedTagWithoutTagSettingIsRefused()
        {
            // Bind keys only server and host, so the two add elements cannot be told apart and
            // initialization throws.
            File.WriteAllText(_file, "<c><add key=\"a\" /><add key=\"b\" /></c>");
            Assert.Throws<InvalidOperationException>(() => Bind(null));
        }
    }
}
