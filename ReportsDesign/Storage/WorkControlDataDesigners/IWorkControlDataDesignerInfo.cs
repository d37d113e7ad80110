using System;

namespace ReportsDesign.Storage.WorkControlDataDesigners
{
    /// <summary>Публичный интерфейс, получаемый из <see cref="WorkControlDataDesignerInfo"/> и описывающий сборку дизайнера объекта реализации</summary>
    public interface IWorkControlDataDesignerInfo
    {

        /// <summary>String, идентифицирующий реализацию данных объекта. Обычно вычисляется по тому же принципу, что и <c>IWorkControlInfo.TypeIdentifier</c></summary>
        string TypeIdentifier { get; }

        /// <summary>Имя файла сборки, в которой лежит искомый класс</summary>
        string AssemblyFileName { get; }

        /// <summary>Полное имя класса, реализующего <c>IWorkControlDataDesigner</c>. Должен обладать конструктором по умолчанию.</summary>
        string ClassName { get; }

        /// <summary>Имя сборки без пространства имен (строго короткое имя)</summary>
        string AssemblyName { get; }

        /// <summary>Версия сборки дизайнера</summary>
        Version AssemblyVersion { get; }
    }
}
