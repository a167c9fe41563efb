/*
 * A TreeView that lists an object's public properties as nested nodes, recursing into each
 * property value that is not a string. Selecting a string-typed node stores its dotted path in
 * SelectedProperty and closes the editor service's drop-down. Callers set Object, call
 * ShowProperties, then read SelectedProperty.
 */
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace XmlBindingManager
{
	public class PropertyExplorer : TreeView
	{
		private IWindowsFormsEditorService _service;
		private object _object = null;
		private string _selectedProperty = null;

		public PropertyExplorer(IWindowsFormsEditorService service)
		{
			_service = service;
			PathSeparator = ".";
		}
		public object Object
		{
			get { return _object; }
			set { _object = value; }
		}
		public string SelectedProperty
		{
			get { return _selectedProperty; }
		}
		public void ShowProperties()
		{
			Nodes.Clear();
			if(_object != null)
				addProperties(Nodes, _object);
		}
		private void addProperties(TreeNodeCollection nodes, object obj)
		{
			foreach(PropertyInfo info in obj.GetType().GetProperties())
			{
				TreeNode node = nodes.Add(info.Name);
				node.Tag = info.PropertyType;
				// String values are never walked into, so they end their branch, and a null value
				// ends it too.
				object value = info.PropertyType == typeof(string) ? null : info.GetValue(obj, null);
				if(value != null)
					addProperties(node.Nodes, value);
			}
		}
		protected override void OnAfterSelect(TreeViewEventArgs e)
		{
			base.OnAfterSelect(e);
			// only a string property can be bound
			if((e.Node.Tag as System.Type) != typeof(string))
				return;
			// FullPath joins node texts with the "." set in the constructor, so Database then
			// Server gives Database.Server.
			_selectedProperty = e.Node.FullPath;
			_service.CloseDropDown();
		}
	}
}
