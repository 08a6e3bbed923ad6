namespace SeldaDex.Services {
    /// <summary>Where an asset comes from: a loaded asset bundle or the built-in Resources.</summary>
    public enum ResourceType {
        Build_in,
        Asset_Bundle
    }

    /// <summary>Names an asset and where to load it from.</summary>
    public class ResourceURI {
        public string resPath;
        public ResourceType resType;

        /// <summary>An asset of the loaded bundles unless a type is given.</summary>
        public ResourceURI(string resPath, ResourceType resType = ResourceType.Asset_Bundle) {
            this.resPath = resPath;
            this.resType = resType;
        }

        public override string ToString() {
            return string.Format("{0}://{1}", resType, resPath);
        }
    }
}
