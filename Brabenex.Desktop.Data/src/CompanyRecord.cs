/*
 * Holds a company's directory fields plus two optional binary blobs, and serializes them in a
 * fixed order that differs from the property order. Scalars and strings come first. Each blob
 * follows as an Int32 length and its bytes, or as the length -1 when the blob is absent.
 * PopupChmArticleOnExpand is written last. Read mirrors this exact sequence, and equality compares
 * every field, including blob contents.
 */
using System.IO;
using Brabenex.Data.Packaging;

namespace Brabenex.Desktop.Data
{
    public class CompanyRecord : DataRecord
    {
        public int CompanyId { get; set; }
        public string Name { get; set; }
        public bool ShowOnStartup { get; set; }
        public string Keywords { get; set; }
        public bool IsPrivateService { get; set; }
        public byte[] ImageInNavigator { get; set; }
        public byte[] ChmArticle { get; set; }
        public bool PopupChmArticleOnExpand { get; set; }
        public bool RaiseToTopInNav { get; set; }
        public string AdText { get; set; }
        public bool HighlightAdText { get; set; }
        public string AdSubTitle { get; set; }

        #region Overrides of DataRecord

        public override void Write(BinaryWriter writer)
        {
            // This write order, with RaiseToTopInNav before AdText and the blobs near the end, is
            // the wire format, and Read must list the fields in the same sequence.
            writer.Write((ushort)CompanyId);
            // Name, Keywords, AdText and AdSubTitle must be non-null, as
            // BinaryWriter.Write(string) throws on null.
            writer.Write(Name);
            writer.Write(ShowOnStartup);
            writer.Write(Keywords);
            writer.Write(IsPrivateService);
            writer.Write(RaiseToTopInNav);
            writer.Write(AdText);
            writer.Write(HighlightAdText);
            writer.Write(AdSubTitle);
            // A null array and an empty array both become the -1 marker, so an empty array is read
            // back as null, not as a zero-length array.
            if (ImageInNavigator != null && ImageInNavigator.Length > 0)
            {
                // The length prefix tells Read how many bytes belong to the blob before it moves
                // on to the next field.
                writer.Write(ImageInNavigator.Length);
                writer.Write(ImageInNavigator);
            }
            else
            {
                writer.Write(-1);
            }
            if (ChmArticle != null && ChmArticle.Length > 0)
            {
                writer.Write(ChmArticle.Length);
                writer.Write(ChmArticle);
            }
            else
            {
                writer.Write(-1);
            }
            writer.Write(PopupChmArticleOnExpand);
        }

        public override void Read(BinaryReader reader)
        {
            CompanyId = reader.ReadUInt16();
            Name = reader.ReadString();
            ShowOnStartup = reader.ReadBoolean();
            Keywords = reader.ReadString();
            IsPrivateService = reader.ReadBoolean();
            RaiseToTopInNav = reader.ReadBoolean();
            AdText = reader.ReadString();
            HighlightAdText = reader.ReadBoolean();
            AdSubTitle = reader.ReadString();
            // A length of zero or less means no blob and no bytes follow. A positive length is
            // read as exactly that many bytes, unless the stream ends first, in which case
            // ReadBytes returns fewer.
            int imgLength = reader.ReadInt32();
            if (imgLength > 0)
            {
                ImageInNavigator = reader.ReadBytes(imgLength);
            }
            else
            {
                ImageInNavigator = null;
            }
            // The same variable is reused for the CHM article's length.
            imgLength = reader.ReadInt32();
            if (imgLength > 0)
            {
                ChmArticle = reader.ReadBytes(imgLength);
            }
            else
            {
                ChmArticle = null;
            }
            // Read last, after both blobs, matching Write.
            PopupChmArticleOnExpand = reader.ReadBoolean();
        }

        public override object Key
        {
            get { return CompanyId; }
        }

        public override bool Equals(object obj)
        {
            var tobj = obj as CompanyRecord;
            if (this == tobj) return true;
            if (tobj == null) return false;
            if (CompanyId != tobj.CompanyId) return false;
            if (Name != tobj.Name) return false;
            if (ShowOnStartup != tobj.ShowOnStartup) return false;
            if (Keywords != tobj.Keywords) return false;
            if (IsPrivateService != tobj.IsPrivateService) return false;
            if (RaiseToTopInNav != tobj.RaiseToTopInNav) return false;
            if (AdText != tobj.AdText) return false;
            if (HighlightAdText != tobj.HighlightAdText) return false;
            if (AdSubTitle != tobj.AdSubTitle) return false;
            if (!ByteArraysEqual(ImageInNavigator, tobj.ImageInNavigator)) return false;
            if (!ByteArraysEqual(ChmArticle, tobj.ChmArticle)) return false;
            if (PopupChmArticleOnExpand != tobj.PopupChmArticleOnExpand) return false;
            return true;
        }

        public override int GetHashCode()
        {
            return BuildHashCode(CompanyId, Name, ShowOnStartup, Keywords, IsPrivateService, RaiseToTopInNav, AdText, HighlightAdText, AdSubTitle, PopupChmArticleOnExpand, ImageInNavigator, ChmArticle);
        }

        #endregion
    }
}
