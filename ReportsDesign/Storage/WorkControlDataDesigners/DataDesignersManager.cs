/*
 * Element store for data designers. For each given type it reads the
 * WorkControlDataDesignerAttribute, checks that the type implements IWorkControlDataDesigner, and
 * records only the attribute's type identifier.
 */
using System;
using PluginSdk.Persistance;
using PluginSdk.WorkControls;
using ProjectFramework.Common;
using ProjectFramework.ModulesStoring;

namespace ReportsDesign.Storage.WorkControlDataDesigners
{
	public class DataDesignersManager : ElementsStoreManager<
		WorkControlDataDesignerInfo,
		IWorkControlDataDesignerInfo,
		IWorkControlDataDesigner>
	{
		public DataDesignersManager(string rootDirectory)
			: base(rootDirectory)
		{}

		protected override WorkControlDataDesignerInfo GetElementInfoFromType(Type element)
		{
			var attr = Tools.GetAttribute<WorkControlDataDesignerAttribute>(element);
			// GetInterface looks the interface up by its full name. A type without it gets null,
			// which does not equal the typeof result, so the code throws.
			if (element.GetInterface(typeof(IWorkControlDataDesigner).ToString()) != typeof(IWorkControlDataDesigner))
				throw new Exception("Интерфейс IWorkControlDataDesigner не реализован");
			return new WorkControlDataDesignerInfo {TypeIdentifier = attr.TypeIdentifier};
		}
	}
}
