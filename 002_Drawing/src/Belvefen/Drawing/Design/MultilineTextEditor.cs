using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// Edits a text property in a drop-down box that accepts several lines.
	/// </summary>
	public class MultilineTextEditor : UITypeEditor
	{
		private readonly MultilineStringEditor editor = new MultilineStringEditor();

		/// <exclude/>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			return editor.EditValue(context, provider, value);
		}

		/// <exclude/>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return editor.GetEditStyle(context);
		}

		/// <exclude/>
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return editor.GetPaintValueSupported(context);
		}
	}
}
