namespace Seldavex.Mobile.Client
{
    using System;
    using Newtonsoft.Json;
    /// <summary>
    /// Site model.
    /// </summary>
    public sealed class Site
    {
        /// <summary>Initializes a new instance of the <see cref="Site"/> class.</summary>
        /// <param name="identifier">The site's identifier.</param>
        /// <param name="name">The site's display name.</param>
        public Site(string identifier, string name)
        {
            // Both values are required, so Identifier and Name are never null.
            if (identifier == null)
            {
                throw new ArgumentNullException("identifier");
            }

            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            this.Identifier = identifier;
            this.Name = name;
        }

        /// <summary>Gets the site identifier, as seen in URLs.</summary>
        /// <value>The identifier.</value>
        public string Identifier { get; }

        /// <summary>Gets the name of the site used for display.</summary>
        /// <value>The site's display name.</value>
        public string Name { get; }

        /// <returns>A string that represents the current object.</returns>
        /// <inheritdoc/>
        public override string ToString()
        {
            // The display name is used as the text form, for example in lists.
            return this.Name;
        }
    }
}
