using System.IO;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Desktop.Data
{
    /// <summary>
    /// Информация о необходимости изменить элемент на указанном рабочем столе
    /// </summary>
    public class UpdateItemRecord : AddItemRecord
    {
        /// <summary>
        /// Если
        /// в процессе генерации данной записи не менялось значение поля Image, 
        /// то ImageIsNotChanged=true. ImageData при этом = null при генерации записи и не включается в файл.
        /// При применении записи об изменении существующий ImageData не меняется.
        /// </summary>
        public bool ImageIsNotChanged { get; set; }

        /// <summary>
        /// Если
        /// в процессе генерации данной записи не менялось значение поля ChmArticle, 
        /// то ChmArticleIsNotChanged=true. ChmArticle при этом = null при генерации записи и не включается в файл.
        /// При применении записи об изменении существующий ChmArticle не меняется.
        /// </summary>
        public bool ChmArticleIsNotChanged { get; set; }

        /// <summary>
        /// The flags below are read only for the item types that wrote them, so the type that
        /// base.Read yields must match Write.
        /// </summary>
        public override void Read(BinaryReader reader)
        {
            base.Read(reader);
            // Only these item types carry an image, so only they store the unchanged-image flag.
            if (ItemType == DataItemType.Company
                || ItemType == DataItemType.Activity
                || ItemType == DataItemType.MapAd
                || ItemType == DataItemType.MapAdSlide
                || ItemType == DataItemType.StartupAd)
            {
                ImageIsNotChanged = reader.ReadBoolean();
            }
            // Only companies and activities store the unchanged-article flag, and it always comes
            // after the image flag.
            if (ItemType == DataItemType.Company || ItemType == DataItemType.Activity)
            {
                ChmArticleIsNotChanged = reader.ReadBoolean();
            }
        }

        public override void Write(BinaryWriter writer)
        {
            // The base fields go first, because ItemType has to be known before the conditional
            // flags are written.
            base.Write(writer);
            if (ItemType == DataItemType.Company
                || ItemType == DataItemType.Activity
                || ItemType == DataItemType.MapAd
                || ItemType == DataItemType.MapAdSlide
                || ItemType == DataItemType.StartupAd)
            {
                writer.Write(ImageIsNotChanged);
            }
            if (ItemType == DataItemType.Company || ItemType == DataItemType.Activity)
            {
                writer.Write(ChmArticleIsNotChanged);
            }
        }
    }
}
