/*
 * Attribute metadata that can be put only on properties: descriptive text (title, summary,
 * remarks, examples, a read-more string) and flags (required, output, expression rendering, input
 * hint, release status). Each public property is a plain get/set over one private field, normally
 * set through named arguments where the attribute is applied.
 */
using System;

namespace Lorsafen.Saf.Attributes
{
	[AttributeUsage(AttributeTargets.Property)]
	public class SafPropertyAttribute : Attribute
	{
		private string example;
		private InputHint inputHint;
		private string readMore;
		/// <summary>
		/// This field is exposed through OutputProperty, so setting OutputProperty = true stores
		/// true here.
		/// </summary>
		private bool readOnly;
		private ReleaseStatus releaseStatus;
		private string remarks;
		private bool renderAsExpression;
		private bool required;
		private string serializedExample;
		/// <summary>
		/// Summary and Title start as empty strings, while the other string fields stay null until
		/// assigned.
		/// </summary>
		private string summary = string.Empty;
		private string title = string.Empty;

		public string Example
		{
			get { return example; }
			set { example = value; }
		}

		public InputHint InputHint
		{
			get { return inputHint; }
			set { inputHint = value; }
		}

		public bool OutputProperty
		{
			get { return readOnly; }
			set { readOnly = value; }
		}

		public string ReadMore
		{
			get { return readMore; }
			set { readMore = value; }
		}

		public ReleaseStatus ReleaseStatus
		{
			get { return releaseStatus; }
			set { releaseStatus = value; }
		}

		public string Remarks
		{
			get { return remarks; }
			set { remarks = value; }
		}

		public bool RenderAsExpression
		{
			get { return renderAsExpression; }
			set { renderAsExpression = value; }
		}

		public bool Required
		{
			get { return required; }
			set { required = value; }
		}

		public string SerializedExample
		{
			get { return serializedExample; }
			set { serializedExample = value; }
		}

		public string Summary
		{
			get { return summary; }
			set { summary = value; }
		}

		public string Title
		{
			get { return title; }
			set { title = value; }
		}
	}
}
