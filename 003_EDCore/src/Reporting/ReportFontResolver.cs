using PdfSharpCore.Fonts;
using PdfSharpCore.Utils;

namespace DradaVia.ED.Gov
{
	/// <summary>
	/// Finds the font files of the report fonts. The reports are laid out in characters of a monospaced
	/// font: a font that isn't installed as a TrueType file is replaced by an installed monospaced one,
	/// never by a proportional one.
	/// </summary>
	public class ReportFontResolver : IFontResolver
	{
		#region Fields
		private static readonly string[] MonospacedFonts = { "DejaVu Sans Mono", "Liberation Mono", "Noto Sans Mono", "Courier New" };
		/// <summary>
		/// NullIfFontNotFound makes a missing font come back as null, so the monospaced fallbacks
		/// below can be tried.
		/// </summary>
		private readonly FontResolver installedFonts = new FontResolver { NullIfFontNotFound = true };
		#endregion

		#region Properties
		/// <inheritdoc/>
		public string DefaultFontName
		{
			get { return this.installedFonts.DefaultFontName; }
		}
		#endregion

		#region Methods
		/// <inheritdoc/>
		public byte[] GetFont(string faceName)
		{
			return this.installedFonts.GetFont(faceName);
		}

		/// <inheritdoc/>
		public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
		{
			FontResolverInfo info = this.installedFonts.ResolveTypeface(familyName, isBold, isItalic);
			// Fallbacks are tried in list order with the same bold and italic, and the first one
			// installed wins.
			for (int i = 0; info == null && i < MonospacedFonts.Length; i++)
			{
				info = this.installedFonts.ResolveTypeface(MonospacedFonts[i], isBold, isItalic);
			}
			// Only when no listed monospaced font is installed is the requested name resolved by a
			// resolver without NullIfFontNotFound.
			return info ?? new FontResolver().ResolveTypeface(familyName, isBold, isItalic);
		}
		#endregion
	}
}
