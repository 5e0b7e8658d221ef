/*
 * Provides byte-per-character, length-prefixed strings plus helpers that format byte counts with
 * size suffixes. STRING keeps its length in B[0] and its text in B[1..Max], and every position
 * argument is 1-based. Each character is stored through BYTE and read back through CHAR, so only
 * codes 0–255 survive a round trip. The ST2…ST255 subclasses only fix the capacity through initST.
 * KMGTPEstring and NumericFormatClass read the shared static NFR/NFT settings to pick a divisor of
 * 1000 or 1024 and a unit letter, and NumericFormatClass also builds image names from those
 * settings.
 */
using System;
using System.Text;
using System.Management;

namespace DSpace1
{
	public class GMcode
	{
		/// <summary>
		/// Capacities a STRING(string) constructor may pick, largest first; the scan stops at the
		/// smallest entry not below the text length, so a 60-char string gets 70.
		/// </summary>
		static public byte[] STsizes = new byte[] { 255, // 0
											132,  // 1
											 90,  // 2
											 80,  // 3
											 70,  // 4
											 52,  // 5
											 48,  // 6
											 40,  // 7
											 36,  // 8
											 24,  // 9
											 18,  // 10
											 16,  // 11
											 14,  // 12
											 12,  // 13
											 10,  // 14
											0x08, // 15
											0x04, // 16
											0x02 // 17
		};

//-----static functions--------------------------------------------------------------
		static public byte BYTE(char c)
		{
			// Block-copies the first byte of the char's in-memory UTF-16 form, which is its low
			// byte on little-endian hardware; the high byte is dropped.
			byte[] b = new byte[4];
			char[] c1 = new char[1];
			c1[0] = c;
			Buffer.BlockCopy(c1,0,b,0,1);
			return b[0];
		}
		/// <summary>
		/// Masks to 0..255 and returns the char with that code, so CHAR(BYTE(c)) gives back c only
		/// when c is below 256.
		/// </summary>
		static public char CHAR(ushort u)
		{
			u &= 255;
			byte b = (byte)u;
			char ch = Char.ConvertFromUtf32(b)[0];
			return ch;
		}
		/// <summary>
		/// Reduces by repeated subtraction into the range 1..|m| rather than 0..m-1, keeping the
		/// sign of x: MOD(10,3) goes 10→7→4→1 and returns 1, MOD(6,3) returns 3, MOD(-7,3) returns
		/// -1, and MOD(0,5) returns 5. When m is 0 and x is nonzero, x comes back unchanged.
		/// </summary>
		static public int MOD(int x, int m)
		{
			int y = x;
			int sgn = 1;
			if (m < 0) m = -m;
			if (y == 0)
			{
				y = m;
			}
			else if (m != 0)
			{
				if (y < 0)
				{
					sgn = -1;
					y = sgn * y;
				}
				while (y > m)
				{
					y = y - m;
				}
			}
			return sgn * y;
		}
		/// <summary>
		/// Same reduction as MOD, written back into x; for example x=6 with m=3 leaves x at 3.
		/// </summary>
		static public void MODD(ref int x, int m)
		{
			int y = x;
			int sgn = 1;
			if (m < 0) m = -m;
			if (y < 0)
			{
				sgn = -1;
				y = sgn * y;
			}
			else if (y == 0)
			{
				y = m;
			}
			while (y > m)
			{
				y = y - m;
			}
			x = sgn * y;
		}

		/// <summary>
		/// Tests the low bit, which also works for negatives in two's complement: -3 is odd.
		/// </summary>
		static public bool Odd(int i)
		{
			if ((i & 1) == 0)
				return false;
			else
				return true;
		}
//----string conversions------------------------------

		 public static byte[] StrToByte(string S, int size)    // "drops" unicodes from string
		{
			// Bytes past the copied text stay zero, and text longer than size is cut off at size.
			byte[] b = new byte[size];
			char[] C = S.ToCharArray();
			int i;
			int sSize = S.Length;
			if (sSize > size) sSize = size;
			for (i = 0; (i < sSize); i++)
			{
				// Stores each character's low byte, so "AB" becomes bytes 65 and 66.
				b[i] = BYTE(C[i]);
			}
			return b;

		}

		 /// <summary>
		 /// Each byte becomes the char with the same code, zero bytes included, so the result is
		 /// exactly B.Length characters long.
		 /// </summary>
		 public static string ByteToStr(byte[] B)
		{
			char ch;
			string Tstg = "";
			int I, L = B.Length;
			for (I = 0; (I < L); I++)
			{
				ch = Char.ConvertFromUtf32(B[I])[0];
				Tstg = Tstg + ch;
			}
			return Tstg;
		}

		 /// <summary>
		 /// Length-prefixed byte string: B[0] is the length, the text sits in B[1..Len], and Len
		 /// never exceeds Max, which is at most 255.
		 /// </summary>
		 public class STRING
		{
			public byte[] B;   // byte array, [len]{string text]
			public int Max;       // max is here (sizeof(B)-1, for historical reasons)
			/// <summary>
			/// Cache of B[0]. It is refreshed whenever Len is read or set, and the indexers
			/// bound-check against this cache, so writing B[0] directly through B0 leaves it stale
			/// until the next Len access.
			/// </summary>
			byte len;             // length byte

			/// <summary>
			/// The parameterless form gives capacity 255. Subclasses run it first and then shrink B
			/// in initST.
			/// </summary>
			public STRING() { init(255); }
			public STRING(byte length) { init(length); }

			public STRING(string ss)   // sized by array of lengths so that  
			{                         // we can try to limit memory usage without losing too much when additions are made
				// Text is capped at 255 characters, and initST truncates the text to the chosen
				// capacity.
				int len = ss.Length;
				if (len > 255) len = 255;
				int ix = 0;
				// Walks down the table while the next entry still holds the text, e.g. length 20
				// passes 255..36 and stops at 24.
				while (ix + 1 < STsizes.Length && len <= STsizes[ix + 1]) { ix++; }
				if (ix >= STsizes.Length) { ix = 2; }
				else
				{
					// ix now holds the capacity itself, not an index; a length below 2 gets
					// capacity 2.
					ix = STsizes[ix];
				}

				initST(ss, (byte)ix);
			}

			/// <summary>
			/// Capacity is the larger of size and the text length, each capped at 255, so ("abc",
			/// 2) gets capacity 3 and keeps all three characters.
			/// </summary>
			public STRING(string ss, int size)
			{
				if (size > 255) size = 255;
				int sLen = ss.Length;
				if (sLen > 255) sLen = 255;
				if (sLen > size) size = sLen;
				initST(ss, (byte)size);
			}

			/// <summary>
			/// Returns CHAR of B[i] for 0 ≤ i ≤ len and '\0' otherwise; index 0 yields the length
			/// byte as a char. The setter silently ignores indexes out of range.
			/// </summary>
			public char this[byte i]
			{
				get
				{
					byte by = 0;
					if (i >= 0 & i <= this.len)
						by = B[i];
					return CHAR(by);
				}
				set
				{
					byte by = BYTE(value);
					if ((i >= 0 & i <= this.len))
						B[i] = by;
				}
			}

			/// <summary>
			/// Raw-byte twin of the char indexer with the same bounds against the cached len;
			/// callers pick it by casting the index to ushort.
			/// </summary>
			public byte this[ushort i]
			{
				get
				{
					byte by = 0;
					if (i >= 0 & i <= this.len)
						by = B[i];
					return by;
				}
				set
				{
					byte by = value;
					if ((i >= 0 && i <= this.len))
						B[i] = value;
				}
			}

			 /// <summary>
			 /// Max always ends up equal to size, because size is a byte.
			 /// </summary>
			 public void initST(string s, byte size)
			{
				Max = 255;
				if (size < Max) Max = size;
				// Array.Resize keeps the existing bytes below the new size, which is how
				// subclasses shrink the 256-byte buffer made by the base constructor.
				if (B != null)
					Array.Resize(ref B, size + 1);
				else
					B = new byte[size + 1];

				B.Initialize();
				int L = s.Length;
				int I = 1;
				if (L > Max) L = Max;
				while (I <= L)
				{
					B[I] = BYTE(s[I - 1]);
					I++;
				}
				Len = (byte)(L & 255);
			}

			private void init(byte sz)
			{
				B = new byte[sz + 1];
				len = 0;
				Max = sz;
			}

			/// <summary>
			/// Zeroes B[0] as well, so the length reads as 0, but the len cache stays stale until
			/// Len is next read.
			/// </summary>
			public void Clear()
			{
				for (int i = B.Length - 1; i >= 0; i--)
					B[i] = 0;
			}

			/// <summary>
			/// Overwrites every text slot, including those past Len, and leaves the length
			/// unchanged; Pad sets Len afterwards.
			/// </summary>
			public void Fill(byte b)
			{
				for (int i = B.Length - 1; i >= 1; i--)
					B[i] = b;
			}

			public void FillAll(byte b)
			{
				for (int i = Max; i >= 1; i--)
					B[i] = b;
			}

			public void Set(string s)
			{
				Clear();
				int L = s.Length;
				int I = 0;
				if (L > Max) L = Max;
				while (I < L)
				{
					B[I + 1] = BYTE(s[I]);
					I++;
				}
				Len = (byte)I;
			}

			/// <summary>
			/// Clear runs before S is read, so passing this same instance leaves it empty.
			/// </summary>
			public void Set(STRING S)
			{
				Clear();
				int L = S.Len;
				int I = 0;
				if (L > Max) L = Max;
				while (I < L)
				{
					I++;
					B[I] = S.B[I];
				}
				Len = (byte)I;
			}

			public bool Eq(string s)
			{
				int L = s.Length;
				bool b = false;
				if (Len == L)
				{
					int I = 1;
					b = true;
					while (b && I <= L)
					{
						b = (BYTE(s[I - 1]) == B[I]);
						I++;
					}
				}
				return b;
			}

			public bool Eq(STRING S)
			{
				byte L = S.Len;
				bool b = false;
				if (Len == L)
				{
					int I = 1;
					b = true;
					while (b && I <= L)
					{
						b = (S.B[I] == B[I]);
						I++;
					}
				}
				return b;
			}

			/// <summary>
			/// Raw access to the length byte that bypasses the len cache; the Insert overloads use
			/// it to set the new length.
			/// </summary>
			public byte B0 { get { return (B[0]); } set { B[0] = value; } }

			public int Size { get { return (Max + 1); } }

			/// <summary>
			/// Reading re-syncs the cache from B[0], and writing updates both.
			/// </summary>
			public byte Len
			{
				get { len = B[0]; return len; }
				set { len = value; B[0] = len; }
			}

			 public string s()
			{
				// The placeholder appends only set the builder's length and are each overwritten
				// by CHAR(B[i]), so the result is exactly B[0] characters.
				StringBuilder sb = new StringBuilder(B[0]);
				int l = B[0];
				int i = 1;
				while (sb.Length < l)
				{ sb.Append(BYTE((char)0)); }

				while (i <= l)
				{
					sb[i - 1] = CHAR(B[i]);
					i++;
				}

				return (sb.ToString(0, B[0]));
			}

			/// <summary>
			/// Shifts ASCII a..z down by 0x20, so 'q' (0x71) becomes 'Q' (0x51); every other byte,
			/// Latin-1 letters included, is left as it is.
			/// </summary>
			public byte UpChar(byte b)
			{                               // We can use the byte construct uniformly

				if (b >= BYTE('a') & b <= BYTE('z')) { b = (byte)(b - 0x20); }
				return b;
			}

			public char UpCase(char ch)       // For multibyte, this wont work
			{
				if (ch >= 'a' & ch <= 'z') ch = (char)UpChar((BYTE(ch)));
				return ch;
			}

			public void UpStr()   // STRING function
			{
				byte L = Len;
				for (int i = 1; i <= L; i++)
					B[i] = UpChar(B[i]);
			}

			/// <summary>
			/// Upper-cases the argument S in place, not this instance.
			/// </summary>
			public void UpStr(STRING S)   // STRING function
			{
				int l = S.Len;
				for (int i = 1; i <= l; i++)
					S.B[i] = UpChar(S.B[i]);
			}

			public STRING Param(int param, char delim, STRING s)
			{   // returns the parameter'th delimited string param is 1-N, might need types                                                                 
				int I = 0;
				int L = s.Len;
				int P = 0;
				int Count = 0;
				STRING Tstg = new STRING();
				// Mode 0 returns delimiter positions instead of text: for "a,b,c" with ',' it
				// returns B[1]=2, B[2]=4 and Len=2.
				if (param == 0)
				{
					byte j = 0;
					while (I < L)
					{
						I++;
						if (s[(byte)I] == delim)
						{
							j++;
							Tstg.B[j] = (byte)I;
						}
					}
					Tstg.Len = j;
				}
				else
				{
					// A leading delimiter counts as an empty first field, so for ",a,b" param 1
					// returns an empty STRING and param 2 returns "a".
					if ((L > 0) && (s[(byte)1] == delim)) Count = 1;
					bool b = true;
					while (b)
					{
						P = I + 1;
						while ((P <= L) && (s[(byte)P] == delim))
						{ P++; }
						I = P;
						while ((I <= L) && (s[(byte)I] != delim)) { I++; }
						Count++;
						if ((Count >= param) | (I >= L)) b = false;
					}
					if (Count == param)
					{
						Tstg = s.Copy(s, P, I - P);
					}
					else
					{
						Tstg.Len = 0;
					}
				}
				return Tstg;
			}

			/// <summary>
			/// Appends until Max is reached and drops the rest without signalling.
			/// </summary>
			public void Add(STRING s)              // STRING function
			{
				if (s == null) return;
				int I = 1;
				int L = s.Len;
				while (Len < Max && I <= L)
				{
					Len = (byte)(Len + 1);
					B[Len] = s.B[I];
					I++;
				}
			}

			public void Add(string s)
			{
				if (s == null) return;
				int I = 1;
				int L = s.Length;
				while (Len < Max && I <= L)
				{
					Len = (byte)(Len + 1);
					B[Len] = BYTE(s[I - 1]);
					I++;
				}
			}

			public void AddChar(char ch)
			{
				if (Len < Max)
				{
					Len = (byte)(Len + 1);
					B[Len] = (BYTE(ch));
				}
			}

			/// <summary>
			/// Items are comma-separated. A non-range item adds every one of its characters, while
			/// an item followed by ".." starts a range from its first character to the first
			/// character of the item three places later; for example "a,..,x,d" adds a, b, c, d,
			/// and "x" is not read.
			/// </summary>
			public void AddChars(string s)  // doesn't handle ".." correctly
			{
				char[] sep = new char[1]; sep[0] = ',';
				string[] splits = s.Split(sep);
				bool isRange = false;
				int Count = splits.Length;
				int I = 0;
				int J = 0;
				int K = 0;
				int M = 0;
				while (I < Count)
				{
					isRange = false;
					if (I < (Count - 3) && splits[I + 1] == "..")
					{
						isRange = true;
					}
					if (isRange)
					{
						K = BYTE(splits[I][0]);
						M = BYTE(splits[I + 3][0]);
						J = K;
						while (J <= M)
						{
							AddChar(CHAR((byte)J));
							J++;
						}
						// Together with the I++ below this skips the four parts of the range,
						// landing past the upper bound that was already added.
						I += 3;
					}
					else
					{
						for (int jj = 0, jk = splits[I].Length; jj < jk; jj++)
						{
							K = BYTE(splits[I][jj]);
							AddChar(CHAR((byte)K));
						}
					}
					I++;
				}
			}

			/// <summary>
			/// Copies indexes 0 through the shorter of the two lengths, so dest takes src's length
			/// byte, but dest's len cache is not updated.
			/// </summary>
			public void CopyBytes(STRING src, STRING dest)
			{
				int I = src.Len;
				if (dest.Len < I) I = dest.Len;
				byte X = (byte)I;
				for (int i = 0; i <= X; i++)
					dest.B[i] = src.B[i];
			}

			/// <summary>
			/// Clamps the span to the end and shifts the tail left: "abcdef" with Delete(2,3) gives
			/// posnPct=4 and ct=3, moves "ef" to positions 2..3, and leaves "aef". A position
			/// outside 1..Len does nothing.
			/// </summary>
			public void Delete(int posn, int ct)
			{
				int L = Len;
				if (L <= 0 || posn <= 0 || posn > L) return;
				int posnPct = posn + ct - 1;
				int srcPosn = posn;
				if (posnPct > L) posnPct = L;
				ct = posnPct - posn + 1;
				for (int I = posn + ct; I <= L; I++)
				{
					B[srcPosn] = B[I];
					srcPosn++;
				}
				Len = (byte)(srcPosn - 1);
			}

			public void Delete(STRING s, int posn, int ct)
			{
				int L = s.Len;
				if (L <= 0 || posn <= 0 || posn > L) return;
				int posnPct = posn + ct - 1;
				int srcPosn = posn; // from
				if (posnPct > L) posnPct = L;
				ct = posnPct - posn + 1;
				for (int I = posn + ct; I <= L; I++)
				{
					s.B[srcPosn] = s.B[I];
					srcPosn++;
				}
				s.Len = (byte)(srcPosn - 1);
			}

			/// <summary>
			/// Inserts only if the whole text fits in Max-Len and otherwise does nothing. Example:
			/// "ace" with Insert("b",2) shifts "ce" right and writes 'b' at 2, giving "abce".
			/// </summary>
			public void Insert(string s, int posn)
			{
				if (s == null) return;
				int Ct = Len;
				int AvC = Max - Ct;
				int St = s.Length;
				if (AvC >= St)
				{
					int I = posn;
					int J = St;
					while (J > 0)
					{
						J--;
						// Shifts the tail from posn one byte right per character and bumps both B[0]
						// and the len cache to match.
						for (int K = Ct; K >= posn; K--) B[K + 1] = B[K];
						Ct++;
						B[0]++;
						len++;
					}
					J = St;
					Ct = 0;
					while (J > 0)
					{
						J--;
						B[I] = BYTE(s[Ct]);
						I++;
						Ct++;
					}
				}
			}

			/// <summary>
			/// Inserts the first ct bytes of s1 into s2 at posn, and a posn past the end appends.
			/// For s2 "abc" with room, s1 "XY", posn 2 and ct 2, the new length is 5, "bc" moves to
			/// 4..5 and "XY" fills 2..3, giving "aXYbc". When the result would exceed s2.Max, the
			/// tail only shifts as far as Max allows, and the inserted bytes overwrite what
			/// remains. A posn of 0 or less on a non-empty s2 does nothing.
			/// </summary>
			public void Insert(STRING s1, STRING s2, int posn, int ct)
			{

				if ((s1 == null) || (s2 == null)) return;
				int L2 = s2.Len;
				if (ct > s1.Len) ct = s1.Len;
				if (L2 > 0)
				{
					if (posn > 0)
					{
						if (posn > L2) posn = (L2 + 1);
						int psn = posn + ct - 1;
						int cSrc = 1;  //  copy from pos, to
						if (psn > s2.Max) psn = s2.Max;
						ct = psn - posn + 1;
						int frm = L2;    // start from pos
						int to = frm + ct;
						if (to > s2.Max) to = s2.Max;
						// Setting B0 skips the len cache, so s2's indexers still bound against its
						// old length until Len is read.
						s2.B0 = (byte)to;  // new length
						if (to > frm) while (frm >= posn) { s2.B[to] = s2.B[frm]; frm--; to--; }
						frm = posn;
						to = s2.Max;
						while ((cSrc <= ct) && (frm <= to)) { s2.B[frm] = s1.B[cSrc]; cSrc++; frm++; }
					}
				}
				else // L2 == 0
				{
					// An empty s2 receives all of s1 up to its Max, and posn and ct are ignored.
					L2 = s1.Len;
					if (L2 > s2.Max) L2 = s2.Max;
					for (int i = 1; i <= L2; i++) s2.B[i] = s1.B[i];
					s2.Len = (byte)L2;
				}

			}

			/// <summary>
			/// Same algorithm as the STRING overload, taking source characters through BYTE from a
			/// .NET string.
			/// </summary>
			public void Insert(string s1, STRING s2, int posn, int ct)
			{
				if ((s1 == null) || (s2 == null)) return;
				int L2 = s2.Len;
				if (ct > s1.Length) ct = s1.Length;
				if (L2 > 0)
				{
					if (posn > 0)
					{
						if (posn > L2) posn = (L2 + 1);
						int psn = posn + ct - 1;
						int cSrc = 1;  //  copy from pos, to
						if (psn > s2.Max) psn = s2.Max;
						ct = psn - posn + 1;
						int frm = L2;    // start from pos
						int to = frm + ct;
						if (to > s2.Max) to = s2.Max;
						s2.B0 = (byte)to;  // new length
						if (to > frm) while (frm >= posn) { s2.B[to] = s2.B[frm]; frm--; to--; }
						frm = posn;
						to = s2.Max;
						while ((cSrc <= ct) && (frm <= to)) { s2.B[frm] = BYTE(s1[cSrc - 1]); cSrc++; frm++; }
					}
				}
				else // L2 == 0
				{
					L2 = s1.Length;
					int i = 0;
					while (i < L2 && i < s2.Max)
					{
						i++;
						s2.B[i] = BYTE(s1[i - 1]);
					}
					s2.Len = (byte)i;
				}
			}

			/// <summary>
			/// Does not use this instance. It returns an empty STRING of capacity ct when s is
			/// empty or posn lies outside 1..Len, and otherwise returns the clamped SubSTRING.
			/// </summary>
			public STRING Copy(STRING s, int posn, int ct)
			{  // STRING function, not instance
				if (s == null) return null;
				STRING r = new STRING((byte)ct);
				int L = s.Len;
				if (L <= 0) return r;
				if (posn <= 0) return r;
				if (posn > L) return r;

				int posnPct = posn + ct - 1;
				if (posnPct > L) posnPct = L;
				ct = posnPct - posn + 1;
				r = s.SubSTRING(posn, ct);
				return r;
			}

			 /// <summary>
			 /// The result's capacity is the requested ct even when the span is clamped:
			 /// "hello".SubSTRING(4,5) returns "lo" with Len 2.
			 /// </summary>
			 public STRING SubSTRING(int posn, int ct)
			{
				STRING r = new STRING((byte)ct);
				int L = Len;
				if (L <= 0) return r;
				if (posn <= 0) return r;
				if (posn > L) return r;
				int posnPct = posn + ct - 1;
				if (posnPct > L) posnPct = L;
				ct = posnPct - posn + 1;

				int i = 1;
				while (i <= ct)
				{
					r.B[i] = B[posn];
					i++;
					posn++;
				}
				r.Len = (byte)ct;
				return r;
			}

			 /// <summary>
			 /// Returns a .NET string of at most ct characters starting at the 1-based posn; it is
			 /// shorter when the text ends first.
			 /// </summary>
			 public string Substring(int posn, int ct)
			{
				StringBuilder sb = new StringBuilder(ct);
				int l = B[0];
				int i = posn;
				int j = 0;
				while (sb.Length < ct)
				{ sb.Append(BYTE((char)0)); }

				while (i <= l && j < ct)
				{
					sb[j] = CHAR(B[i]);
					i++;
					j++;
				}

				return (sb.ToString(0, j));
			}

			/// <summary>
			/// Returns the first 1-based position of the character's low byte, or 0 when it is
			/// absent.
			/// </summary>
			public byte ChPos(char ch)
			{
				int E = 1;
				int L = Len;
				int P = 0;
				int I = (BYTE(ch));
				while (P == 0 && E <= Len)
				{
					if (I == B[E])
						P = E;
					E++;
				}
				return (byte)P;
			}

			public byte NextChPos(byte posn, char ch)
			{
				// Searches strictly after posn and returns 0 when nothing is found.
				int E = posn + 1;
				int L = Len;
				int P = posn;
				int I = (BYTE(ch));
				while (P <= posn && E <= Len)
				{
					if (I == B[E])
						P = E;
					E++;
				}
				return (byte)(P > posn ? P : 0);
			}

			/// <summary>
			/// Finds each occurrence of the first character with NextChPos and checks the rest of
			/// the string from there. For "abcabd" and "abd", the hit at 1 fails on 'c', and the
			/// next hit at 4 matches, so 4 is returned. A single-character s returns its first hit.
			/// </summary>
			public byte Pos(string s)   // needs to be multichar
			{
				if (s == null) return 0;
				byte Result = 0;
				int p = 0;      // position of the first-character hit
				int n = s.Length;
				bool b1 = false, b2 = false;
				while (Result == 0 & ((!b1) & (!b2)))
				{
					p = NextChPos((byte)p, s[0]);
					if (p > 0)
					{
						int i = 1;    // string
						int j = p + 1;  // text position
						b1 = true;
						while (i < n & b1)
						{
							if (j > Len || B[j] != (BYTE(s[i])))
							{
								b1 = false;
							}

							i++;
							j++;
							if (j > Len)
							{

								if (i < n)
								{
									b1 = false;
								}
								i = n;
							}
						}
						if (b1)
						{ Result = (byte)p; }
					}
					else
					{
						b2 = true;
					}
				}
				return Result;       // position of the first whole match, 0 if none
			}

			/// <summary>
			/// Same search with a STRING pattern; the pattern is read through S's char indexer
			/// starting at position 1.
			/// </summary>
			public byte Pos(STRING S)
			{
				if (S == null) return 0;
				byte Result = 0;
				int p = 0; // position of the first-character hit
				int n = S.Len;
				bool b1 = false, b2 = false;
				while (Result == 0 & ((!b1) & (!b2)))
				{
					p = NextChPos((byte)p, S[(byte)1]);
					if (p > 0)
					{
						int i = 2;//string
						int j = p + 1; // text position
						b1 = true;
						while (i <= n & b1)
						{
							if (j > Len || B[j] != (S[(byte)i]))
							{
								b1 = false;
							}

							i++;
							j++;
							if (j > Len)
							{

								if (i <= n)
								{
									b1 = false;
								}
								i = (n + 1);
							}
						}
						if (b1) { Result = (byte)p; }
					}
					else
					{
						b2 = true;
					}
				}
				return Result;       // position of the first whole match, 0 if none
			}

			/// <summary>
			/// scantype[0] picks the side: below '1' pads at the front, above '1' pads at the end,
			/// and '1' does nothing. scantype[1] is the pad character, stored by its low byte. Ln
			/// is computed before NoChars trims that side.
			/// </summary>
			public void Pad(ref STRING InStr, string scantype, int len)
			{
				if (scantype.Length < 2) return;
				int Ln = len - InStr.Len;
				if (Ln < 1) return;
				STRING Padstr = new STRING((byte)Ln);
				Padstr.Fill((byte)scantype[1]);
				Padstr.Len = (byte)Ln;
				if (scantype[0] < '1')
				{    // leading pad;
					NoChars(ref InStr, "0 0\x00ÿ");
					if (Ln > 0)
						InStr.Insert(Padstr, InStr, 1, Ln);
				}
				else if (scantype[0] > '1')
				{ // trailing pad
					NoChars(ref InStr, "2 2\x02ÿ");
					InStr.Insert(Padstr, InStr, InStr.Len + 1, Ln);
				}
			}

			/// <summary>
			/// Reads charlist as pairs of (mode, character), mode first. Mode '0' trims leading
			/// repeats, '2' trims trailing ones, and '1' trims both ends and removes every middle
			/// occurrence. For any other mode, trailing copies of the second character are trimmed
			/// and runs of the mode character are collapsed to one, so the pair "  " turns "a  b  "
			/// into "a b". Processing stops as soon as InStr is empty.
			/// </summary>
			public void NoChars(ref STRING InStr, string charlist)
			{   // pass list '%','0' means remove repeated leading '%'
				// '%','1' means remove all '%'
				// '%','2' trim trailing '%'
				// '0',' ', trim leading consecutive spaces
				for (int i = 1; i <= (charlist.Length >> 1); i++)
				{
					if (InStr.Len == 0) return;
					int srcpsn, dest;
					char signch;
					char indicesch = charlist[(i << 1) - 2];
					if (indicesch == '0' || indicesch == '1' || indicesch == '2')
					{
						dest = BYTE(indicesch) - 48;    // which type
					}
					else { dest = 3; } // all consecutive repeats
					signch = charlist[(i << 1) - 1];
					if ((dest <= 1))
					{   // remove leading consecutive repeats of a char
						int ix = 0;
						int ln = InStr.Len;
						while ((ix < ln) && (InStr[(byte)(ix + 1)] == signch)) { ix++; }
						InStr.Delete(InStr, 1, ix);
					}
					if ((dest >= 1))
					{   // remove all trailing spaces
						while ((InStr[(byte)InStr.Len] == signch) & (InStr.Len > 0))
						{ InStr.Len = (byte)(InStr.Len - 1); }
					}
					if ((dest == 1))
					{   // remove all middle spaces
						srcpsn = 1;
						while (srcpsn <= InStr.Len && InStr.Len > 0)
						{
							if (InStr[(byte)srcpsn] == signch) InStr.Delete(InStr, srcpsn, 1);
							else
								srcpsn++;
						}
					}
					else if (dest == 3)
					{    // trim double spaces down to single spaces
						srcpsn = 1;
						dest = srcpsn + 1;
						while (srcpsn > 0 & dest <= InStr.Len)
						{
							if (InStr[(byte)srcpsn] == indicesch && InStr[(byte)dest] == indicesch)
								InStr.Delete(InStr, srcpsn, 1);
							else
								srcpsn++;
							dest = srcpsn + 1;
						}
					}
				}
			}

			/// <summary>
			/// Compares through instr's char indexer, which yields codes 0..255, so characters
			/// above 255 in chrlist never match.
			/// </summary>
			public bool CharsIn(string chrlist, STRING instr)
			{
				// Returns True if any char in CharList appears in InStr.
				bool T = false;
				int pi = 1; //string pos
				int pj = 1;
				int iStrLn = instr.Len;
				int jLn = chrlist.Length;
				bool b1 = true;
				bool b2 = true;
				while (b1)
				{
					b2 = true;
					pj = 1;
					while (b2)
					{
						if (chrlist[pj - 1] == instr[(byte)pi]) T = true;
						pj++;
						if (T || pj > jLn)
						{
							b2 = false;
						}
					}
					pi++;
					if (T || pi > iStrLn)
					{
						b1 = false;
					}
				}
				return T;
			}

			/// <summary>
			/// An empty string reads B[0] as 0, which is not '\\', so it becomes "\\".
			/// </summary>
			public void Slash()
			{// STRING function
				int L = Len;
				if (L >= 0) if (B[(byte)L] != '\\') AddChar('\\');
			}

			public void Slash(ref STRING InStr)    // STRING function
			{
				int len = InStr.Len;
				if (len >= 0) if (InStr[(byte)len] != '\\') InStr.AddChar('\\');
			}

			/// <summary>
			/// Returns a new, empty STRING with this instance's capacity; the text is not copied.
			/// </summary>
			public STRING Slaf()
			{
				STRING s = new STRING((byte)Max);
				return s;
			}

			public string Slaf(STRING S)
			{
				// add '\' to end of non-empty string if it doesn't end with one
				if (S.Len == 0)
				{
					return "";
				}
				if (S[S.Len] == '\\')
				{
					return S.s();
				}
				return S.s() + '\\';
			}

			/// <summary>
			/// Removes at most one trailing backslash.
			/// </summary>
			public void UnSl(ref STRING InStr)      // STRING function
			{
				int len = InStr.Len;
				if (len > 0) if (InStr[(byte)len] == '\\')
					{
						InStr.Len--;
					}
			}

			/// <summary>
			/// Trims trailing zero bytes and spaces, shortening Len one step at a time.
			/// </summary>
			public void UnPad()
			{
				int I = Len;
				while (I > 0 && (B[I] == 0 || B[I] == ' '))
				{
					I--;
					Len = (byte)(Len - 1);
				}
			}

			/// <summary>
			/// Zero-pads to two digits, so 7 becomes "07"; ST2's capacity of 2 truncates 123 to
			/// "12".
			/// </summary>
			public ST2 TwoStr(byte b)
			{
				ST2 R = new ST2(b.ToString());
				if (b < 10) R.Insert("0", 1);
				return R;
			}

			/// <summary>
			/// Builds a STRING whose capacity equals the text length, capped at 255.
			/// </summary>
			public STRING ToSTRING(string s)
			{
				if (s == null) return null;
				int L = s.Length; if (L > 255) L = 255;
				STRING S2 = new STRING((byte)L);
				S2.initST(s, (byte)L);
				return S2;
			}

			// conversions,  use casts
			public override string ToString()
			{
				return s();
			}
			/// <summary>
			/// A null on either side yields null, unlike ordinary string concatenation.
			/// </summary>
			public static string operator +(STRING SS, string ss)
			{
				if (SS == null || ss == null) return null;
				return (SS.s() + ss);
			}
			public static string operator +(string ss, STRING SS)
			{
				if (ss == null || SS == null) return null;
				return (ss + SS.s());
			}
			/// <summary>
			/// Capacity is the combined length capped at 255, and bytes of S2 beyond that cap are
			/// dropped.
			/// </summary>
			public static STRING operator +(STRING S1, STRING S2)
			{
				if (S1 == null || S2 == null) return (null);
				int t = 255;
				int k = S1.Len + S2.Len;
				if (k > t) k = t;
				STRING S3 = new STRING((byte)k);
				byte j = S1.Len;
				int i = 1;
				int I = 1;

				j = S1.Len;
				while (i <= j)
				{
					S3.B[i] = S1.B[i];
					i++;
				}
				while (i <= k)
				{
					S3.B[i] = S2.B[I];
					i++;
					I++;
				}

				S3.Len = (byte)k;
				return (S3);
			}

			/// <summary>
			/// Keeps S's capacity, so the character is dropped when S is already full.
			/// </summary>
			public static STRING operator +(STRING S, char c)
			{
				if (S == null) return (null);
				STRING S1 = new STRING((byte)S.Max);
				Array.Copy(S.B, S1.B, (S.Len + 1));
				S1.AddChar(c);
				return S1;
			}

			/// <summary>
			/// The += rebinds S1 to the STRING+STRING result, so the returned capacity is 1+S.Len
			/// rather than S.Max.
			/// </summary>
			public static STRING operator +(char c, STRING S)
			{
				if (S == null) return (null);
				STRING S1 = new STRING((byte)S.Max);
				S1.AddChar(c);
				S1 += S;
				return S1;
			}
		}
		// end of class STRING

		//---------------------------------------------------------------
		 public class ST2 : STRING
		{
			/// <summary>
			/// Each fixed-size subclass calls the base constructor, which allocates 256 bytes, and
			/// then lets initST shrink B to capacity+1 and copy the text, truncating longer input.
			/// </summary>
			public ST2()
			{
				initST("", 2);
			}

			public ST2(string s)
			{
				initST(s, 2);
			}
		}

		 public class ST8 : STRING
		{
			public ST8()
			{
				initST("", 8);

			}

			public ST8(string s)
			{
				initST(s, 8);
			}

			public static implicit operator ST12(ST8 varIn)
			{
				return new ST12(varIn.ToString());
			}
		}

		 public class ST4 : STRING
		{
			public ST4()
			{
				initST("", 4);
			}

			public ST4(string s)
			{
				initST(s, 4);
			}
		}

		 public class ST10 : STRING
		{
			public ST10()
			{
				initST("", 10);
			}

			public ST10(string s)
			{
				initST(s, 10);
			}
		}

		 public class ST12 : STRING
		{
			public ST12()
			{
				initST("", 12);
			}

			public ST12(string s)
			{
				initST(s, 12);
			}
			/// <summary>
			/// Converts through text, so anything past 8 characters is dropped.
			/// </summary>
			public static implicit operator ST8(ST12 varIn)
			{
				return new ST8(varIn.ToString());
			}
		}


		 public class ST14 : STRING
		{
			public ST14()
			{
				initST("", 14);
			}

			public ST14(string s)
			{
				initST(s, 14);
			}
		}
		 public class ST16 : STRING
		{
			public ST16()
			{
				initST("", 16);
			}

			public ST16(string s)
			{
				initST(s, 16);
			}
		}
		 public class ST18 : STRING
		{
			public ST18()
			{
				initST("", 18);
			}

			public ST18(string s)
			{
				initST(s, 18);
			}
		}

		 public class ST24 : STRING
		{
			public ST24()
			{
				initST("", 24);
			}

			public ST24(string s)
			{
				initST(s, 24);
			}
		}

		 public class ST36 : STRING
		{
			public ST36()
			{
				initST("", 36);
			}

			public ST36(string s)
			{
				initST(s, 36);
			}
		}

		 public class ST40 : STRING
		{
			public ST40()
			{
				initST("", 40);
			}

			public ST40(string s)
			{
				initST(s, 40);
			}
		}

		 public class ST48 : STRING
		{
			public ST48()
			{
				initST("", 48);
			}

			public ST48(string s)
			{
				initST(s, 48);
			}
		}

		 public class ST52 : STRING
		{
			public ST52()
			{
				initST("", 52);
			}

			public ST52(string s)
			{
				initST(s, 52);
			}
		}

		 public class ST70 : STRING
		{
			public ST70()
			{
				initST("", 70);
			}

			public ST70(string s)
			{
				initST(s, 70);
			}
		}

		 public class ST80 : STRING
		{
			public ST80()
			{
				initST("", 80);
			}

			public ST80(string s)
			{
				initST(s, 80);
			}
		}

		 public class ST90 : STRING
		{
			public ST90()
			{
				initST("", 90);
			}

			public ST90(string s)
			{
				initST(s, 90);
			}
		}

		 public class ST132 : STRING
		{
			public ST132()
			{
				initST("", 132);
			}

			public ST132(string s)
			{
				initST(s, 132);
			}
		}

		 public class ST255 : STRING
		{
			public ST255()
			{
				initST("", 255);
			}

			public ST255(string s)
			{
				initST(s, 255);
			}
		}

        /// <summary>
        /// Divides by 1000 unless NFR is Radix2Yx10, in which case it divides by 1024 and
        /// upper-cases the unit letters. n never exceeds 6 for a long input, so it stays inside the
        /// unit letters.
        /// </summary>
        internal static string KMGTPEstring(long num)
        {
            string s1 = num.ToString();
            string s3 = " KMGTPE";
            string s2 = "B";
            bool flag = false;
            int n = 0;
            float fnum = num;
            float nbits = 1024;
            if (NumericFormatClass.NFR != NumericFormatClass.NFradix.Radix2Yx10)
            {
                nbits = 1000; s3 = " kmgtpe"; s2 = "b";
            }

            if (NumericFormatClass.NFT == NumericFormatClass.NFtype.AutoFormat)
            {
                // Divides while the value is at least the divisor, but a number with fewer than
                // five digits stops after one division. With radix 10, 2000000 goes 2000 → 2 and
                // gives "2 mb", 1536 gives "1.536 kb", and 500 stays "500".
                while (!flag)
                {
                    if (fnum >= nbits)
                    {
                        n++;
                        fnum = fnum / nbits;
                    }
                    else
                        flag = true;
                    if (s1.Length < 5)
                    {
                        flag = true;
                    }
                }

                if (n > 0)
                {
                    s1 = fnum.ToString() + " " + s3[n] + s2;
                }
            }
            else
            {
                // A fixed format divides by divisor^m, where m is the enum ordinal. m=0 prints the
                // whole number with a space in place of the unit letter.
                int m = (int)NumericFormatClass.NFT;
                nbits = (float)Math.Pow(nbits, m);
                fnum = fnum / nbits;
                if (m == 0)
                {
                    num = (long)fnum;
                    s1 = num.ToString() + " " + s3[m] + s2;
                }
                else
                {
                    s1 = fnum.ToString() + " " + s3[m] + s2;
                }
            }
            return s1;
        }

        /// <summary>
        /// Holds the shared format settings that KMGTPEstring and the image-name helpers read.
        /// </summary>
        static public class NumericFormatClass
        {  
            /// <summary>
            /// Shared scratch buffer overwritten by both image-name builders; each copies the
            /// result into a new string before returning.
            /// </summary>
            static public ST40 st = new ST40("1234567890123456789012345678901234567890");
			static public NFtype NFT = NFtype.AutoFormat;
			static public NFradix NFR = NFradix.Radix10;
			static public int crntImg = 0;

            public enum NFradix { Radix10Yx3, Radix2Yx10, Radix10 };

            public enum NFtype { Bformat, KBformat, MBformat, GBformat, TBformat, PBformat, EBformat, 
                AutoFormat 
            };

			/// <summary>
			/// Zero-pads one-digit indexes, so 5 gives "DFORMAT-F05".
			/// </summary>
			static public string LftImgNameFromIndx(int k)
			{
				st.Set(k.ToString());
				if (st.Len == 1) st.Insert("0", 1);
				string s = "DFORMAT-F" + st.ToString();
				return s;
			}

			/// <summary>
			/// Combines the type ordinal mod 8 with eight slots per radix, so Radix2Yx10 with
			/// AutoFormat gives 7 + 8 = 15, and the range is 0..23.
			/// </summary>
			static public int LftImgIndxFromRT(NFradix r, NFtype t)
			{
				int k = ((int)t) % 8;
				k += 8 * ((int)r);
				return k;
			}

			static public int CrntLftImgIndx()
			{
			   return (LftImgIndxFromRT(NFR, NFT));
			}

			static public int CrntRtImgIndx()
			{
			   return ((int)NFR);
			}

			static public string RtImgNameFromIndx(int k)
			{
				st.Set(k.ToString());
				if (st.Len == 1) st.Insert("0", 1);
				string s = "DFORMAT-R" + st.ToString();
				return s;
			}

			static public int RtImgIndxFromR(NFradix r)
			{
				return (int)r;
			}

			/// <summary>
			/// Always uses automatic scaling and an upper-case 'B', ignoring NFT; only NFR chooses
			/// the divisor.
			/// </summary>
			static internal string KMGTPEstr(long num)
			{
				string s1 = num.ToString();
				string s3 = " KMGTPE";
				bool flag = false;
				int n = 0;
				float fnum = num;
				float nbits = 1024;
                if (NFR != NumericFormatClass.NFradix.Radix2Yx10)
                {
                    nbits = 1000;
                }

				while (!flag)
				{
					if (fnum >= nbits)
					{
						n++;
						fnum = fnum / nbits;
					}
					else
						flag = true;
					if (s1.Length < 5)
					{
						flag = true;
					}
				}
				if (n > 0)
				{
					s1 = fnum.ToString() + " " + s3[n] + 'B';
				}
			   return s1;
			}

			static public string DblString(double d)
			{
				string s;
				s = "";
				return s;
			}
		}
	}
}
