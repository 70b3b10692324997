namespace Lorsafen.Saf.Actions.Wss.Entities
{
	using Attributes;

	/// <summary>
	/// This class defines the settings for extending a web application.
	/// </summary>
	public partial class ExtendedWebApplicationInfo
	{
		/// <summary>
		/// Gets or sets the URL of the web application.
		/// </summary>
		[SafProperty(Title = "Web Application Url", Summary = "The Url of the Web Application to be extended. ",
		ReadMore = "For more information on how to set expressions go <a href='http://www.springframework.net/doc/reference/html/expressions.html'>here</a>",
		Example = "http://www.cool.com", ReleaseStatus = ReleaseStatus.Untested)]
		public string WebAppUrl
		{
			get { return webAppUrl; }
			set { webAppUrl = value; }
		}

		private string webAppUrl;
	}
}
