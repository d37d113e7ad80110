using System;

namespace ReportsDesign.Storage.Publications
{
    /// <summary>Публичный интерфейс, описывающий информацию о публикации из менеджера публикаций</summary>
    public interface IPublicationDescription
    {
        /// <summary>Дата публикации (последней).</summary>
        DateTime Date
        {
            // Date of the latest publication.
            get;
        }

        /// <summary>Версия публикации.</summary>
        Version Version
        {
            get;
        }

        /// <summary>Описание опубликованного объекта.</summary>
        string Description
        {
            get;
        }
    }
}
