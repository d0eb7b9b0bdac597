/*
 * Extension and helper methods for strings: line and separator splitting, slicing with negative
 * indices, joining, surrogate-aware character input, culture-invariant parsing and printing, and a
 * rough code tokenizer. IterTokens walks the text by position, picks a Parse* helper from the
 * current character, and each helper advances the shared pos and fills a shared Token with
 * offsets, so token text is cut from the source only when a property is read. Strings and comments
 * are recognized only through the caller's BlockToken table.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;



namespace Beldero.Utils {
public static class StringUtils {

	/// <summary>
	/// Order matters: String.Split uses the earliest-listed separator when several match at one
	/// position, so "\r\n" counts as one break, not two.
	/// </summary>
	public static string[] newline_separators = { "\r\n", "\n\r", "\n", "\r" };

	public static string[] SplitLines(this string s) {
		// StringSplitOptions.None keeps empty entries, so "a\n\nb\n" gives "a", "", "b", "".
		return s.Split(newline_separators, StringSplitOptions.None);
	} // SplitLines()



	/// <summary>
	/// Splits at the first occurrence of sep, e.g. "k=v=x" with "=" gives "k" and "v=x". When sep
	/// is null, empty or absent, s0 holds all of s, s1 is empty and the result is false.
	/// </summary>
	public static bool SplitBy( this string s, string sep, out string s0, out string s1 ) {
		s0 = s;
		s1 = string.Empty;
		if ( string.IsNullOrEmpty( sep ) ) return false;
		int cs = s.IndexOf( sep );
		if ( cs < 0 ) return false;
		s0 = s.Substring( 0, cs );
		s1 = s.Substring( cs + sep.Length );
		return true;
	}



	/// <summary>
	/// Cross-platform wrapper around string.Substring, where end is index of one past last
	/// character to extract, and negative indices start from end of string.
	/// This means if you want to strip 1 char from end of string, you can use s.Slice(0,-1).
	/// Empty strings aren't an error (return empty string).
	/// </summary>
	public static string Slice(this string s, int iStart) {
		return s.Slice(iStart, s.Length);
	} // Slice


	/// <summary>
	/// see comment on single-argument fn above
	/// </summary>
	public static string Slice(this string s, int iStart, int iEnd) {
		// Negative bounds are shifted by the length once, then clamped: for "hello", Slice(0,-1)
		// gives end 4 and "hell", Slice(-3) gives start 2 and "llo", and Slice(2,99) clamps to
		// "llo".
		if ( s.Length == 0 )
			return string.Empty;
		if ( iStart < 0 )
			iStart += s.Length;
		if ( iEnd < 0 )
			iEnd += s.Length;
		iStart = Mathf.Clamp(iStart, 0, s.Length);
		iEnd = Mathf.Clamp(iEnd, 0, s.Length);
		if ( iStart >= iEnd )
			return string.Empty;
		return s.Substring(iStart, iEnd - iStart);
	} // Slice



	public static string Join( this string s, params string[] parts) {
		return s.Join((IEnumerable<string>)parts);
	}

	/// <summary>
	/// The receiver is the separator, placed only between parts: ", ".Join("a","b") gives "a, b";
	/// no parts gives an empty string.
	/// </summary>
	public static string Join( this string s, IEnumerable<string> parts ) {
		// implementing this ourselves to avoid lots of string-copying
		StringBuilder builder = new StringBuilder();
		bool first = true;
		foreach ( var part in parts ) {
			if ( !first )
				builder.Append( s );
			first = false;
			builder.Append( part );
		}
		return builder.ToString();
	}


	public static string Join<T>(this string s, IEnumerable<T> parts) {
		StringBuilder builder = new StringBuilder();
		bool first = true;
		foreach ( var part in parts ) {
			if ( !first )
				builder.Append( s );
			first = false;
			// Every element must be non-null, since ToString is called on it directly.
			builder.Append( part.ToString() );
		}
		return builder.ToString();
	}


	/// <summary>
	/// Buffers the first half of a surrogate pair in prev_input_char and returns null until its
	/// partner arrives; either half may come first. An ordinary character clears the buffer, and
	/// '\0' yields null.
	/// </summary>
	public static string InputCharOrPair(char input_char, ref char prev_input_char) {
		if ( char.IsHighSurrogate(input_char) || char.IsLowSurrogate(input_char) ) {
			if ( prev_input_char != '\0' ) {
				string str = SurrogatePairToString(input_char, prev_input_char);
				prev_input_char = '\0';
				return str;
			} else {
				prev_input_char = input_char;
				return null;
			}
		} else {
			prev_input_char = '\0';
			return input_char != '\0' ? char.ToString(input_char) : null;
		}
	}
	public static string SurrogatePairToString(char a, char b) {
		if ( char.IsHighSurrogate(a) && char.IsLowSurrogate(b) )
			return char.ConvertFromUtf32(char.ConvertToUtf32(a, b));
		else if ( char.IsHighSurrogate(b) && char.IsLowSurrogate(a) )
			return char.ConvertFromUtf32(char.ConvertToUtf32(b, a));
		else
			return null;
	}


	public static string StringMinusCodepoint(string s) {
		if ( string.IsNullOrEmpty(s) )
			return string.Empty;
		// A trailing full surrogate pair is removed as one code point, so no orphaned high
		// surrogate is left.
		if ( s.Length > 1 && char.IsLowSurrogate(s[s.Length - 1]) && char.IsHighSurrogate(s[s.Length - 2]) )
			return s.Substring(0, s.Length - 2);
		return s.Substring(0, s.Length - 1);
	}


	public static bool ParseBool(string s, bool fallback = false) {
		bool result;
		// bool.TryParse accepts only "true"/"false" ignoring case, so "1" or "yes" return
		// fallback.
		if ( bool.TryParse(s, out result) )
			return result;
		else
			return fallback;
	}

	public static int ParseInt(string s, int fallback = 0) {
		int result;
		// Invariant culture makes parsing locale-independent; NumberStyles.Number also admits ','
		// group separators, so "1,000" gives 1000.
		if ( Int32.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out result) )
			return result;
		else
			return fallback;
	}

	public static float ParseFloat(string s, float fallback = 0.0f) {
		float result;
		if ( Single.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out result) )
			return result;
		else
			return fallback;
	}


	public static string PrintBool(bool value) {
		return value.ToString();
	}

	public static string PrintInt(int value) {
		return value.ToString(CultureInfo.InvariantCulture);
	}

	public static string PrintFloat(float value) {
		// Invariant culture always writes '.' as decimal point, matching ParseFloat.
		return value.ToString(CultureInfo.InvariantCulture);
	}







	/// <summary>
	/// Values are bit flags tested with &amp; against IterTokens' skip mask; NonPrintable is
	/// Whitespace|Newline (96) and Skippable adds Comment (112).
	/// </summary>
	public enum TokenType {
		None = 0,
		Identifier = 1,
		Number = 2,
		String = 4,
		Symbol = 8,
		Comment = 16,
		Whitespace = 32,
		Newline = 64,
		Object = 128,
		NonPrintable = 32 | 64,
		Skippable = 112,
		All = 255
	}

	/// <summary>
	/// min..max spans the whole match including delimiters such as quotes, bodyMin..bodyMax only
	/// the inner part; they differ only for blocks. The lower-case properties return lower-cased
	/// copies of Body and Data.
	/// </summary>
	public struct Token
	{
		public TokenType type;

		public int min;
		public int max;
		public int bodyMin;
		public int bodyMax;

		public string source;
		public string Body { get { return source != null ? source.Substring(bodyMin, bodyMax - bodyMin) : null; } }
		public string Data { get { return source != null ? source.Substring(min, max - min) : null; } }
		public string body { get { return source != null ? source.Substring(bodyMin, bodyMax - bodyMin).ToLowerInvariant() : null; } }
		public string data { get { return source != null ? source.Substring(min, max - min).ToLowerInvariant() : null; } }

		public override string ToString() {
			return Data;
		}
		public static explicit operator string( Token tok ) {
			return tok.Data;
		}
	}

	/// <summary>
	/// escape and escape2 are skipped whole inside a block, so an end marker within them does not
	/// close it.
	/// </summary>
	public struct BlockToken
	{
		public TokenType type;
		public string start;
		public string end;
		public string escape;
		public string escape2;

		public BlockToken( string start, string end = null, string escape = null, string escape2 = null ) {
			// Any quote in start makes a String; anything else a Comment.
			this.type = (start.Contains("\"") | start.Contains("'")) ? TokenType.String : TokenType.Comment;
			this.start = start;
			this.end = end;
			this.escape = escape;
			this.escape2 = escape2;
		}

		public BlockToken( TokenType type, string start, string end = null, string escape = null, string escape2 = null ) {
			this.type = type;
			this.start = start;
			this.end = end;
			this.escape = escape;
			this.escape2 = escape2;
		}
	}

	/// <summary>
	/// Every Parse* helper starts at pos on the character c already classified, advances pos past
	/// the token and writes type and spans into tok.
	/// </summary>
	static void ParseNewline( string text, int len, ref int pos, char c, ref Token tok ) {
		tok.type = StringUtils.TokenType.Newline;
		tok.min = tok.bodyMin = pos;
		pos++;
		// CR+LF or LF+CR is one newline token; "\n\n" gives two.
		if ( pos < len )
		{
			if (c == '\r') {
				if (text[pos] == '\n')
					pos++;
			} else if (c == '\n') {
				if (text[pos] == '\r')
					pos++;
			}
		}
		tok.max = tok.bodyMax = pos;
	}

	static void ParseWhitespace( string text, int len, ref int pos, char c, ref Token tok ) {
		tok.type = StringUtils.TokenType.Whitespace;
		tok.min = tok.bodyMin = pos; pos++;
		while (pos < len)
		{
			c = text[pos];
			// Line breaks end the run so they always surface as separate Newline tokens.
			if (c == '\r' | c == '\n' || !char.IsWhiteSpace(c))
				break;
			pos++;
		}
		tok.max = tok.bodyMax = pos;
	}

	static void ParseIdentifier(string text, int len, ref int pos, char c, ref Token tok ) {
		tok.type = StringUtils.TokenType.Identifier;
		tok.min = tok.bodyMin = pos; pos++;
		while (pos < len)
		{
			c = text[pos];
			if (c != '_' && !char.IsLetterOrDigit(c))
				break;
			pos++;
		}
		tok.max = tok.bodyMax = pos;
	}

	static void ParseNumber(string text, int len, ref int pos, char c, ref Token tok) {
		tok.type = StringUtils.TokenType.Number;
		tok.min = tok.bodyMin = pos; pos++;
		// mode: 0 integer digits, 1 after '.', 2 just after e/E, 3 inside the exponent.
		int mode = c == '.' ? 1 : 0;
		while (pos < len)
		{
			c = text[pos];
			if (char.IsDigit(c)) {
				if (mode == 2) // had e-char, eat any number of digits and optionally +/-
					mode = 3;
				// otherwise ignore
			} else {
				// Trace "1.5e-3x": '.' moves 0 to 1, 'e' 1 to 2, '-' 2 to 3, 'x' breaks, giving
				// "1.5e-3". A second '.' breaks mode 1, so "1.2.3" yields "1.2" then ".3".
				if (mode == 0) {
					if (c == '.') {
						mode = 1;
					} else if (c == 'e' || c == 'E') {
						mode = 2;
					} else {
						break;
					}
				} else if (mode == 1) {
					if (c == 'e' || c == 'E') {
						mode = 2;
					} else {
						break;
					}
				} else if (mode == 2) {
					if (c == '-' || c == '+') {
						mode = 3;
					} else {
						break;
					}
				} else {
					break;
				}
			}
			pos++;
		}
		tok.max = tok.bodyMax = pos;
	}

	static void ParseBlock( string text, int len, ref int pos, char c, ref Token tok, BlockToken bt ) {
		// True when an end marker is given, letting the block cross line breaks; otherwise it
		// stops at CR or LF. Read before a String's end is defaulted below, so such a string
		// closes on its opening quote but still stops at end of line.
		bool unbounded = !string.IsNullOrEmpty(bt.end);
		string bt_end = bt.end;
		string bt_escape = bt.escape;
		string bt_escape2 = bt.escape2;

		// default: just set close to open, so we don't need to check for is_strl/unbounded
		// in the loop
		if ( bt.type == TokenType.String && string.IsNullOrEmpty(bt_end) )
			bt_end = bt.start;
		int end_len = bt_end != null ? bt_end.Length : 0;
		bool has_end = end_len != 0;
		int escape_len = bt_escape != null ? bt_escape.Length : 0;
		bool has_escape = escape_len != 0;
		int escape_len2 = bt_escape2 != null ? bt_escape2.Length : 0;
		bool has_escape2 = escape_len2 != 0;

		tok.type = bt.type;
		tok.min = pos;
		pos += bt.start.Length;
		tok.bodyMin = pos;
		while (pos < len)
		{
			if ( has_escape && string.Compare(text, pos, bt_escape, 0, escape_len) == 0 ) {
				pos += escape_len;
			}
			else if ( has_escape2 && string.Compare(text, pos, bt_escape2, 0, escape_len2) == 0 ) {
				pos += escape_len2;
			}
			else
			{
				if (has_end && string.Compare(text, pos, bt_end, 0, end_len) == 0)
				{
					tok.bodyMax = pos;
					pos += end_len;
					tok.max = pos;
					return;
				}
				else {
					if (!unbounded) {
						c = text[pos];
						if (c == '\r' | c == '\n') {
							// The break is left unconsumed and becomes its own Newline token.
							tok.max = tok.bodyMax = pos;
							return;
						}
					}
					pos++;
				}
			}
		} // incomplete block checking
		// Text ran out before the end marker; the token covers the rest with no closing part.
		tok.max = tok.bodyMax = pos;
	}

	static void ParseSymbol(string text, int len, ref int pos, char c, ref Token tok) {
		tok.type = StringUtils.TokenType.Symbol;
		tok.min = tok.bodyMin = pos;
		pos++;
		tok.max = tok.bodyMax = pos;
	}


	/// <summary>
	/// Iterate code tokens in text.
	/// This is a very rough approximation of C# tokenization, ignoring important things
	/// like unicode identifiers, hexadecimal/floating point numbers, double-slice-quoted @" " strings, and special
	/// preceding-backslash escape sequences
	/// </summary>
	public static IEnumerable<Token> IterTokens( string text, int pos = 0, BlockToken[] block_toks = null, StringUtils.TokenType skip = TokenType.None) {
		if (string.IsNullOrEmpty(text))
			yield break;
		// One Token is reused by every Parse* call; as a struct, each yield hands out a copy.
		Token tok = new Token();
		tok.source = text;
		int len = text.Length;
		if (pos >= 0)
		{
			while (pos < len)
			{
				char c = text[pos];
				if (c == '\r' || c == '\n') { ParseNewline(text, len, ref pos, c, ref tok); }
				else if (Char.IsWhiteSpace(c)) { ParseWhitespace(text, len, ref pos, c, ref tok); }
				else if (c == '_' || Char.IsLetter(c)) { ParseIdentifier(text, len, ref pos, c, ref tok); }
				else if (Char.IsDigit(c)) { ParseNumber(text, len, ref pos, c, ref tok); }
				else if (c == '.' && pos + 1 < len && char.IsDigit(text[pos + 1])) { ParseNumber(text, len, ref pos, c, ref tok); }
				else
				{

					bool block_parsed = false;
					// Entries are tried in order and the first matching start wins, so a longer
					// opener must precede a shorter one it begins with.
					for (int i = 0; block_toks != null && i < block_toks.Length; ++i)
					{
						var bt = block_toks[i];
						block_parsed = (string.Compare(text, pos, bt.start, 0, bt.start.Length) == 0);
						if (block_parsed)
						{
							ParseBlock(text, len, ref pos, c, ref tok, bt);
							break;
						}
					}
					if (!block_parsed)
					{
						ParseSymbol(text, len, ref pos, c, ref tok);
					}
				}

				// Tokens sharing a bit with skip are dropped, e.g. Skippable hides comments,
				// whitespace and newlines.
				if ( (tok.type & skip) == 0 )
					yield return tok;

			}
		}
	}



	/// <summary>
	/// An exhausted iterator gives default(Token): type None, null source, so Data is null.
	/// </summary>
	public static Token NextToken( this IEnumerator<Token> tok_iter) {
		return tok_iter.MoveNext() ? tok_iter.Current : default(Token);
	}





}

}
