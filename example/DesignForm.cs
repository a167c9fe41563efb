using System.ComponentModel.Design;
using System.Windows.Forms;

namespace Example
{
    // The designer's part, hosted by the framework's DesignSurface in place of Visual Studio's designer:
    // a form being designed that holds an XmlBindingManager and a TextBox, a PropertyGrid showing the
    // TextBox, and a button for each verb of the manager's designer.
    public class DesignForm : Form
    {
        public DesignForm(string filename)
        {
            DesignSurface surface = new DesignSurface(typeof(Form));
            IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
            XmlBindingManager.XmlBindingManager manager = (XmlBindingManager.XmlBindingManager)host.CreateComponent(typeof(XmlBindingManager.XmlBindingManager));
            manager.Filename = filename;
            manager.TagSettings.Add(new XmlBindingManager.TagSetting("add", "key"));
            TextBox textBox = (TextBox)host.CreateComponent(typeof(TextBox));
            textBox.SetBounds(12, 12, 200, 20);
            ((Form)host.RootComponent).Size = new System.Drawing.Size(420, 340);
            ((Form)host.RootComponent).Controls.Add(textBox);

            Control view = (Control)surface.View;
            view.Dock = DockStyle.Fill;
            PropertyGrid grid = new PropertyGrid();
            grid.Dock = DockStyle.Right;
            grid.Width = 300;
            grid.SelectedObject = textBox;
            FlowLayoutPanel verbs = new FlowLayoutPanel();
            verbs.Dock = DockStyle.Bottom;
            verbs.Height = 35;
            foreach (DesignerVerb verb in host.GetDesigner(manager).Verbs)
            {
                Button button = new Button();
                button.Text = verb.Text;
                button.AutoSize = true;
                DesignerVerb clicked = verb;
                button.Click += delegate { clicked.Invoke(); };
                verbs.Controls.Add(button);
            }
            Controls.Add(view);
            Controls.Add(grid);
            Controls.Add(verbs);
            Text = "Designer - " + filename;
            Width = 900;
            Height = 600;
        }
    }
}
