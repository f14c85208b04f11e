/*
 * Holds a startup ad with its image bytes and dimensions, a URL with its destination type, an
 * optional company, activity and expiry, and a visibility flag.
 */
using System;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Desktop.Model.Entities
{
    public class StartupAd : IStartupAd
    {
        public Int32 StartupAdId { get; set; }
        public Int32 Index { get; set; }
        public Int32 ImageWidth { get; set; }
        public Int32 ImageHeight { get; set; }
        /// <summary>
        /// No file name is kept; it reads as null and setting it throws NotSupportedException.
        /// </summary>
        public String ImageFileName
        {
            get { return null; }
            set { throw new NotSupportedException(); }
        }
        public Byte[] ImageData { get; set; }
        public String Url { get; set; }
        public UrlDestType UrlDestType { get; set; }
        public Int32? CompanyId { get; set; }
        public Int32? ActivityId { get; set; }
        public Boolean IsVisible { get; set; }
        /// <summary>
        /// Always reads as published; assigning throws.
        /// </summary>
        public Boolean IsPublished 
        { 
            get { return true; }
            set { throw new NotSupportedException(); }
        }
        public DateTime? ExpireDate { get; set; }

        public String Name
        {
            get { return null; }
        }
    }
}
