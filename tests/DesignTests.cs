/*
 * Exercises the design-time parts without a full designer. PropertyGridPart serves as both the
 * type-descriptor context and the editor service, so XmlPropertyEditor.EditValue can be called
 * directly. Its drop-down selects a node through Pick, as a user's click would. A DesignSurface
 * hosts the manager so its Build form verb can be invoked, and the toolbox bitmap is loaded from
 * the type's attribute.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Xunit;

namespace XmlBindingManager.Tests
{
    // the design-time parts as a forms designer uses them
    public class DesignTests : IDisposable
    {
        readonly string _file = Path.GetTempFileName();

        public DesignTests()
        {
            // The note element mixes a child element with text; the tests expect it listed as Note
            // and bound as Note.Text.
            File.WriteAllText(_file, "<configuration><database server=\"localhost\" port=\"5432\" /><user>guest</user><note><seen />read me</note></configuration>");
        }

        public void Dispose()
        {
            File.Delete(_file);
        }

        // the property grid's part: its context and editor service; the drop-down picks a node as a user would
        class PropertyGridPart : ITypeDescriptorContext, IWindowsFormsEditorService
        {
            public IContainer Container { get; set; }
            /// <summary>
            /// By default nothing is picked, so the drop-down returns without a selection and
            /// CloseDropDown is not called.
            /// </summary>
            public Func<TreeView, TreeNode> Pick = view => null;
            public TreeView Shown;
            public bool Closed;

            /// <summary>
            /// Only the editor service is offered; any other request gets null.
            /// </summary>
            public object GetService(Type serviceType) { return serviceType == typeof(IWindowsFormsEditorService) ? this : null; }
            public void DropDownControl(Control control)
            {
                Shown = (TreeView)control;
                // CreateControl builds the tree's handle, so setting SelectedNode selects in a
                // live tree and raises the select event that closes the drop-down.
                Shown.CreateControl();
                TreeNode node = Pick(Shown);
                if (node != null)
                    Shown.SelectedNode = node;
            }
            public void CloseDropDown() { Closed = true; }
            public DialogResult ShowDialog(Form dialog) { throw new NotSupportedException(); }
            public object Instance { get { return null; } }
            public PropertyDescriptor PropertyDescriptor { get { return null; } }
            public bool OnComponentChanging() { return true; }
            public void OnComponentChanged() { }
        }

        [Fact]
        public void XmlPropertyDropDownReturnsThePickedPath()
        {
            var container = new Container();
            // The manager is only added to the container; the editor reaches it through the
            // context's Container.
            new XmlBindingManager(container).Filename = _file;
            // The first child of the first node is Database then Server.
            var grid = new PropertyGridPart { Container = container, Pick = view => view.Nodes[0].Nodes[0] };
            // grid is passed as both the context and the service provider, and the starting value
            // is null.
            object picked = new XmlPropertyEditor().EditValue(grid, grid, null);
            Assert.Equal(new[] { "Database", "User", "Note" }, grid.Shown.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Equal("Database.Server", picked);
            // Closed shows that picking a string node ended the drop-down.
            Assert.True(grid.Closed);
        }

        [Fact]
        public void XmlPropertyDropDownWithoutManagerIsEmpty()
        {
            var grid = new PropertyGridPart { Container = new Container() };
            // With no manager in the container, the tree stays empty and the editor returns null.
            Assert.Null(new XmlPropertyEditor().EditValue(grid, grid, null));
            Assert.Empty(grid.Shown.Nodes);
        }

        [Fact]
        public void BuildFormAddsBoundTextBoxes()
        {
            var surface = new DesignSurface(typeof(Form));
            var host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
            var manager = (XmlBindingManager)host.CreateComponent(typeof(XmlBindingManager));
            manager.Filename = _file;
            // The verb is found by its text and invoked as a designer's menu would.
            host.GetDesigner(manager).Verbs.Cast<DesignerVerb>().Single(v => v.Text == "Build form").Invoke();

            var boxes = ((Form)host.RootComponent).Controls.OfType<TextBox>().ToList();
            // Build form adds one TextBox per string property, in document order, with element
            // text exposed as Text.
            Assert.Equal(new[] { "Database.Server", "Database.Port", "User.Text", "Note.Text" }, boxes.Select(b => manager.GetXmlDataBinding(b).XmlProperty));
            // Each box is sited in the host's container, so it was created through the designer
            // host.
            Assert.All(boxes, b => Assert.Same(host.Container, b.Site.Container));
        }

        [Fact]
        public void ToolboxBitmapLoads()
        {
            var attribute = (ToolboxBitmapAttribute)TypeDescriptor.GetAttributes(typeof(XmlBindingManager))[typeof(ToolboxBitmapAttribute)];
            // The attribute's image must load as a 16 by 16 bitmap.
            Assert.Equal(new Size(16, 16), attribute.GetImage(typeof(XmlBindingManager)).Size);
        }
    }
}
