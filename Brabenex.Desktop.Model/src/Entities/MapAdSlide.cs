/*
 * Holds one slide image with its size, control id and index, plus optional link targets: a
 * company, an activity or a URL with its destination type. The file name, published flag and
 * operator comment read fixed values (null, true, null), and each throws NotSupportedException on
 * write.
 */
using System;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Desktop.Model.Entities
{
    public class MapAdSlide : IMapAdSlide
    {
        public string ControlId { get; set; }
        public int MapAdSlideId { get; set; }
        public int Index { get; set; }
        public int ImageWidth { get; set; }
        public int ImageHeight { get; set; }
        public byte[] ImageData { get; set; }

        public ICompany Company { get; set; }
        public IActivity Activity { get; set; }
        public string Url { get; set; }
        public UrlDestType UrlDestType { get; set; }

        #region Interface implementations
        public string ImageFileName { get { return null; } set { throw new NotSupportedException(); } }
        public bool IsPublished { get { return true; } set { throw new NotSupportedException(); } }
        public string OperatorComment { get { return null; } set { throw new NotSupportedException(); } }

        /// <summary>
        /// True when any of the three link targets is set; an empty Url counts as unset, so a slide
        /// whose only target is "" has no link.
        /// </summary>
        public bool HasLink
        {
            get { return Company != null || Activity != null || !string.IsNullOrEmpty(Url); }
        }
        #endregion
    }
}
