namespace EldeDex
{
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using Microsoft.Office.Tools.Ribbon;
	
	[DebuggerNonUserCode()]
	[GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
	internal sealed class ThisRibbonCollection : RibbonCollectionBase
	{
		
		internal Ribbon Ribbon
		{
			get
			{
                return base.GetRibbon<Ribbon>();
			}
		}
		
		internal ThisRibbonCollection(RibbonFactory factory) : 
				base(factory)
		{
		}
	}
}
