using System;
using System.Drawing;

namespace ReportsDesign.Storage.WorkControls
{   
    /// <summary>Интерфейс, получаемый из <see cref="WorkControlInfo"/> и содержащий информацию о загружаемом WorkControl-e.</summary>
    public interface IWorkControlInfo
    {

        /// <summary>Строка, идентифицирующая данный объект
        /// дизайнер.</summary>
        string TypeIdentifier
        {
            get;
        }

        /// <summary>Текст заголовка окна редактора</summary>
        string HeaderText
        {
            get;
        }

        /// <summary>True , если данный редактор требует, чтобы был скомпилирован дизайнер данных этого редактора
        /// для корректной работы.</summary>
        bool MustBeDesigned
        {
            // When true, the data designer for this editor must be compiled for the editor to work
            // correctly.
            get;
        }

        /// <summary>Должен ли при публикации данного редактора был добавлен его бинарник в пакет.</summary>
        bool PutModulesToPacket
        {
            // When true, the editor's binary is added to the packet on publication.
            get;
        }

        /// <summary>Имя файла сборки, в которой лежит искомый класс</summary>
        string AssemblyFileName
        {
            get;
        }

        /// <summary>Полное имя класса</summary>
        string ClassName
        {
            get;
        }

        /// <summary>Иконка редактора</summary>
        Image Icon
        {
            get;
        }

        /// <summary>Имя сборки без пространства имен (строго короткое имя)</summary>
        string AssemblyName
        {
            get;
        }

        /// <summary>Версия сборки редактора</summary>
        Version AssemblyVersion
        {
            get;
        }

        /// <summary>Тип дизайнера реализации</summary>
        string DesignerType
        {
            // Type of the designer for this implementation.
            get;
        }

        /// <summary>Тип провайдера композиций</summary>
        string CompositionProviderType
        {
            // Type of the composition provider.
            get;
        }
    }
}
