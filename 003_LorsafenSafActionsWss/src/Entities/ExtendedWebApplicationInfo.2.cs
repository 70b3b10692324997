namespace Lorsafen.Saf.Actions.Wss.Entities
{
	using System;
	using Model;
	using Attributes;
	using Engine;
	using Microsoft.SharePoint.Administration;

	/// <summary>
	/// This class defines the settings for extending a web application.
	/// </summary>
	[Serializable]
    [SafClass(Title = "TO DO",
    ReleaseStatus = ReleaseStatus.Testing,
	Summary = "TODO")]
	public class ExtendedWebApplicationInfo : WSSEntityBase
	{
		/// <summary>
		/// Gets or sets the URL of the web application.
		/// </summary>
		[SafProperty(Title = "Web Application Url", Summary = "The Url of the Web Application to be extended. ",
		ReadMore = "For more information on how to set expressions go <a href='http://www.springframework.net/doc/reference/html/expressions.html'>here</a>",
		Example = "http://www.cool.com")]
		public string WebAppUrl
		{
			get { return webAppUrl; }
			set { webAppUrl = value; }
		}

		/// <summary>
		/// Gets or sets the name of the web app.
		/// </summary>
		/// <value>The name of the web app.</value>
		public string WebAppName
		{
			get { return webAppName; }
			set { webAppName = value; }
		}
		/// <summary>
		/// Gets or sets the host header.
		/// </summary>
		public string HostHeader
		{
			get { return hostHeader; }
			set { hostHeader = value; }
		}

		/// <summary>
		/// Gets or sets the port number.
		/// </summary>
		public int? Port
		{
			get { return port; }
			set { port = value; }
		}

		/// <summary>
		/// Gets or sets the load balanced URL.
		/// </summary>
		/// <value>The load balanced URL.</value>
		public string LoadBalancedUrl
		{
			get { return loadBalancedUrl; }
			set { loadBalancedUrl = value; }
		}

		/// <summary>
		/// Gets or sets the root directory.
		/// </summary>
		/// <value>The root directory.</value>
		public string RootDirectory
		{
			get { return rootDirectory; }
			set { rootDirectory = value; }
		}

		/// <summary>
		/// Gets or sets whether anonymous access is allowed.
		/// </summary>
		public bool? AllowAnonymous
		{
			get { return allowAnonymous; }
			set { allowAnonymous = value; }
		}

		/// <summary>
		/// Gets or sets whether NTLM is used.
		/// </summary>
		public bool? UseNTLM
		{
			get { return useNtlm; }
			set { useNtlm = value; }
		}

		/// <summary>
		/// Gets or sets whether SSL is used.
		/// </summary>
		public bool? UseSSL
		{
			get { return useSsl; }
			set { useSsl = value; }
		}


		/// <summary>
		/// Gets the SP URL zone.
		/// Defaults to 'Default' zone.
		/// </summary>
		/// <value>The SP URL zone.</value>
		public SPUrlZone SPUrlZone
		{
			// Read-only and derived from UrlZone on every get; set UrlZone to change the zone.
			get
			{
				// An empty or null UrlZone gives SPUrlZone.Default. Any other text must exactly
				// match an SPUrlZone member name, or Enum.Parse throws ArgumentException.
				if (!string.IsNullOrEmpty(urlZone))
					return (SPUrlZone)Enum.Parse(typeof(SPUrlZone), urlZone);
				else
					return SPUrlZone.Default;
			}
		}

        /// <summary>
        /// Gets or sets the name of the URL zone.
        /// </summary>
        /// <value>The name of the URL zone.</value>
		public string UrlZone
		{
			get { return urlZone; }
			set { urlZone = value; }
		}


		/// <summary>
		/// Gets or sets the overwrite flag.
		/// </summary>
		public bool? Overwrite
		{
			get { return overwrite; }
			set { overwrite = value; }
		}

		/// <summary>
		/// The nullable fields let callers tell "not given" apart from false or 0, so defaults can
		/// be applied later.
		/// </summary>
		private string webAppUrl;
		private string webAppName;
		private string hostHeader;
		private int? port;
		private string loadBalancedUrl;
		private string rootDirectory;
		private bool? allowAnonymous;
		private bool? useNtlm;
		private bool? useSsl;
		private string urlZone;
		private bool? overwrite;

	}
}
