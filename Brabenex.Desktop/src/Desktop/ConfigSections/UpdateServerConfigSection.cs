/*
 * Loads the updateServers section of the application configuration as a collection of server
 * entries. Each entry has a required url attribute, which is also its collection key, and an
 * optional enabled flag that defaults to true. GetSection fetches and casts the section, and
 * throws if it cannot. Servers then exposes the entries.
 */
using System.Configuration;

namespace Brabenex.Desktop.ConfigSections {
    public class UpdateServerConfigSection : ConfigurationSection {
        private const string SectionName = "updateServers";

        public static UpdateServerConfigSection GetSection() {
            // The as-cast gives null both when the section is absent and when it is registered
            // with another type, so either case reaches the exception below.
            var result = ConfigurationManager.GetSection(SectionName) as UpdateServerConfigSection;
            if (result == null) {
                throw new ConfigurationErrorsException("Unable to load configuration section: " + SectionName);
            }
            return result;
        }


        /// <summary>
        /// An empty property name with IsDefaultCollection lets the server elements sit directly
        /// inside the section, with no wrapper element.
        /// </summary>
        [ConfigurationProperty("", IsDefaultCollection = true)]
        public UpdateServerSettingsCollection Servers {
            get {
                return (UpdateServerSettingsCollection)base[""];
            }
        }
    }


    public class UpdateServerSettingsCollection : ConfigurationElementCollection {
        /// <summary>
        /// With the BasicMap type below, this is the tag each entry uses, so the entries appear as
        /// plain server elements.
        /// </summary>
        protected override string ElementName {
            get { return "server"; }
        }
        protected override ConfigurationElement CreateNewElement() {
            return new UpdateServerSettingsElement();
        }
        public override ConfigurationElementCollectionType CollectionType {
            get { return ConfigurationElementCollectionType.BasicMap; }
        }
        /// <summary>
        /// Entries are keyed by their url attribute.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element) {
            return ((UpdateServerSettingsElement)element).Url;
        }
    }


    public class UpdateServerSettingsElement : ConfigurationElement {
        [ConfigurationProperty("url", IsRequired = true, IsKey = true)]
        public string Url {
            get {
                return (string)base["url"];
            }
        }

        /// <summary>
        /// When the attribute is missing, IsEnabled reads true.
        /// </summary>
        [ConfigurationProperty("enabled", IsRequired = false, DefaultValue = true)]
        public bool IsEnabled {
            get {
                return (bool)base["enabled"];
            }
        }
    }
}
