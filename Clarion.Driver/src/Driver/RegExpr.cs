/*
 * Compiles a regular expression into a byte program held in a RECOMP object, then searches text
 * with it and edits the matched text in place. init parses through reg and derives search hints: a
 * first literal character, a start-of-line anchor, or a longest literal the match must contain.
 * find fixes the search window, tries rtry at candidate positions and copies the whole match into
 * s_save, so capture text survives later edits. findstr, replace and substitute then read or
 * rewrite the capture spans left by the last find, and findnext resumes where that match ended.
 */
using System.Linq;
using Clarion.RTL;

namespace Clarion.Driver
{
	public unsafe class RegExpr
	{
		const int USHRT_MAX = 65535;
		const int RE_ALL = USHRT_MAX;
		const int MAXSUBST = 60 * 1024;
		const int MAXEXPR = 60 * 1024;
		const int FALSE = 0;
		const int TRUE = 1;
		const uint NSUBEXP = 10;
		const uint HASWIDTH = 01;
		const uint SIMPLE = 02;
		const uint SPSTART = 04;
		const uint WORST = 0;
		const uint END = 0;
		const uint BOL = 1;
		const uint EOL = 2;
		const uint ANY = 3;
		const uint ANYOF = 4;
		const uint ANYBUT = 5;
		const uint BRANCH = 6;
		const uint BACK = 7;
		const uint EXACTLY = 8;
		const uint NOTHING = 9;
		const uint STAR = 10;
		const uint PLUS = 11;
		const uint OPEN = 20;
		const uint CLOSE = 30;

		RECOMP re;

		public RegExpr()
		{
			re = null;
		}

		private RegExpr(sbyte* r, int nocase)
		{
			re = null;
			init(r, nocase);
		}

		~RegExpr()
		{
		}

		public bool init(sbyte* exp, int nocase)
		{
			// Any previous program is dropped first, so init can be called again on the same
			// object.
			kill();

			sbyte* scan;
			sbyte* longest;
			int len;
			uint flags = 0;

			assert(exp != null);

			re = new RECOMP();

			re.clarion = 0;
			re.parse = exp;
			re.npar = 1;

			re.program = (sbyte*)mem.alloc(MAXEXPR);
			re.code = re.program;

			re.nocase = nocase;
			re.start = 0;
			re.anch = 0;
			re.must = null;
			re.mlen = 0;

			if (re.reg(0, ref flags) == null)
				return false;

			scan = re.program;
			// When the first node is followed straight by END there is a single top-level
			// alternative, so its first operand node can supply a start character or an anchor.
			if (OP(re.next(scan)) == END)
			{
				scan = OPERAND(scan);

				if (OP(scan) == EXACTLY)
					re.start = *OPERAND(scan);
				else if (OP(scan) == BOL)
					re.anch++;

				if ((flags & SPSTART) != 0)
				{
					longest = null;
					len = 0;

					while (scan != null)
					{
						// The >= test keeps the later literal when two have equal length.
						if (OP(scan) == EXACTLY && mem.strlen(OPERAND(scan)) >= len)
						{
							longest = OPERAND(scan);
							len = mem.strlen(OPERAND(scan));
						}
						scan = re.next(scan);
					}

					re.must = longest;
					re.mlen = len;
				}
			}

			int mustDelta = 0;
			if (re.must != null)
				mustDelta = (int)(re.must - re.program); // possibly changed by the realloc call below

			// The program is shrunk to the bytes actually emitted (code - program) plus one.
			re.program = (sbyte*)mem.realloc(re.program, (uint)((re.code - re.program) + 1));

			if (re.must != null)
				re.must = re.program + mustDelta;

			return true;
		}

		public sbyte* find(sbyte* str, int from, int len, int maxlen)
		{
			if (re == null || re.program == null)
				return null;

			if (str == null)
			{
				// A null str continues from the end of the previous match, and stops if there was
				// none or it ended exactly at findend.
				if (re.findstart == null)
					return null;

				str = re.s_end[0];

				if (str != null && str != re.findend)
				{
				}
				else
					return null;
			}
			else
			{
				re.findstart = str;
				str += from;

				re.replacemax = maxlen;
				// A nonzero maxlen gives a fixed window of maxlen bytes from findstart that
				// ignores NULs; otherwise the window ends at the first NUL or len bytes past
				// str+from, whichever comes first.
				if (maxlen != 0)
				{
					re.clarion = 1;
					re.findend = re.findstart + maxlen;
				}
				else
				{
					sbyte* cp;
					int i;
					for (cp = str, i = 0; *cp != 0 && i < len; cp++, i++)
					{
					}
					re.findend = cp;
				}
			}

			mem.free(re.s_save);
			re.s_save = null;

			// Rejects early when the required literal occurs nowhere from str on.
			if (re.must != null)
			{
				sbyte* cp;
				for (cp = str; (cp = re.rstrchr(cp, re.must[0])) != null; cp++)
					if (re.strnequ(cp, re.must, re.mlen) != FALSE)
						break;
				if (cp == null)
					return null;
			}

			re.bol = str;

			sbyte* s = null;
			if (re.anch != 0)
				s = re.rtry(str);
			else
			{
				if (re.start != 0)
				{
					for (sbyte* cp = str; (cp = re.rstrchr(cp, re.start)) != null; cp++)
					{
						if ((s = re.rtry(cp)) != null)
							break;
					}
				}
				else
				{
					sbyte* cp = str;
					// Each position is tried, including the one at which eob first returns true,
					// so an empty match at the end can still be found.
					do
					{
						if ((s = re.rtry(cp)) != null)
							break;
					} while (!re.eob(cp++));
				}
			}

			if (s != null)
			{
				// Captures point into a private copy of the whole match at the same offset: a
				// match at offset 10 with group 1 at offset 12 gives s_savestr[1] = copy + 2.
				sbyte* s_b = (sbyte*)re.s_start[0];
				int i = (int)((re.s_end[0] - s_b) / sizeof(sbyte));
				sbyte* new_s_save = (sbyte*)mem.alloc((uint)(i + 1));
				mem.cpy(new_s_save, s_b, (uint)i);
				new_s_save[i] = 0;
	
				for (int j = 0; j < NSUBEXP; j++)
				{
					sbyte* cp = (sbyte*)re.s_start[j];
					if (cp != null)
					{
						re.s_savelen[j] = (int)((re.s_end[j] - cp) / sizeof(sbyte));
						re.s_savestr[j] = (sbyte*)new_s_save + (int)((cp - s_b) / sizeof(sbyte));
					}
					else
					{
						re.s_savelen[j] = 0;
						re.s_savestr[j] = null;
					}
				}

				re.s_save = new_s_save;
			}
			else
				mem.set(re.s_start, 0, (uint)(NSUBEXP * sizeof(sbyte*)));

			return s;
		}

		private int findlen(uint n)
		{
			if (re == null || re.program == null)
				return 0;

			assert(n < NSUBEXP);
			if (n >= NSUBEXP)
				return 0;

			if (re.s_save != null)
			{
				return re.s_savelen[n];
			}
			else
				return 0;
		}

		private sbyte* findstr(DynStr s, uint n)
		{
			int len = findlen(n);
			// Appends nothing when there is no saved match or the group is empty.
			if (len != 0 && re.s_save != null)
				s.cat(re.s_savestr[n], (uint)len);
			return s._;
		}

		private sbyte* findnext()
		{
			return find(null, 0, RE_ALL, 0);
		}

		private void replace(sbyte* rs, int maxlen, uint n)
		{
			if (re == null || re.program == null)
				return;

			assert(n < NSUBEXP);
			if (n >= NSUBEXP)
				return;

			sbyte* s = re.s_start[n];
			if (s == null)
				return;

			if (maxlen == 0)
				maxlen = re.replacemax;

			if (maxlen == 0)
				return;

			sbyte* s_end = re.s_end[n];
			if (s_end == null)
				return;

			int slen = (int)(s_end - s); // Len of what we're overlaying
			int e_off = re.rstrlen(s_end); // Len of remainder to right of s_end
			int rlen = mem.strlen(rs); // Len of new text

			// Example with clarion 0: "abcdef", match "cd", rs "WXYZ". diff is 2 and the text in
			// use is 6 bytes. With maxlen 10 there are 3 free bytes after the terminator, so "ef"
			// moves right by 2 and the result is "abWXYZef". If there is too little room, the
			// remainder is cut first and then the replacement.
			if (rlen > slen) // Growing?
			{
				int diff = rlen - slen;
				int attempt = (int)(s_end - re.findstart + e_off);

				if (attempt > maxlen)
					return;

				attempt = maxlen - attempt;

				if (re.clarion == 0)
					attempt--;

				if (attempt < diff)
				{
					if (e_off < diff - attempt)
					{
						rlen += e_off;
						if (rlen <= diff - attempt)
							return;
						rlen -= diff - attempt;
						e_off = 0;
					}
					else
					{
						e_off -= diff - attempt;
					}
				}

				if (e_off != 0)
					mem.move((byte*)(s_end + diff), (byte*)s_end, (uint)e_off);

				if (re.clarion == 0)
					s[rlen + e_off] = 0;
			}
			else if (rlen < slen)
			{
				int offs = slen - rlen;
				// In Clarion mode the field keeps its length: the remainder moves left and the
				// freed tail is filled with spaces.
				if (re.clarion != 0)
				{
					mem.move((byte*)(s_end - offs), (byte*)s_end, (uint)e_off);
					mem.set(s_end + e_off - offs, (byte)' ', (uint)(offs * sizeof(sbyte)));
				}
				else
					mem.move((byte*)(s_end - slen + rlen), (byte*)s_end, (uint)(e_off + 1));
			}

			mem.cpy(s, rs, (uint)rlen);
			re.adjustptrs(s_end, slen, rlen);
		}

		private void dosubstitute(RegExpr re, DynStr __out, sbyte* s)
		{
			// Scan s copying to out, doing substitution for ## and #n
			for (sbyte* cp = mem.strchr(s, '#'); cp != null; cp = mem.strchr(cp + 1, '#'))
			{
				sbyte c = cp[1];

				// For "##" the NUL goes on the second '#', so the first '#' is output and the
				// second is skipped.
				if (c == '#')
				{
					cp++;
					cp[0] = 0;
					__out.cat(s);
					s = cp + 1;
				}
				else if (Cla.isdigit(c))
				{
					*cp++ = 0;
					__out.cat(s);
					re.findstr(__out, (uint)(c - '0'));
				}
				else
					continue;

				s = cp + 1;
			}
			__out.cat(s);
		}

		private sbyte* substitute(DynStr __out, sbyte* mask, params object[] p)
		{
			sbyte* buf = stackalloc sbyte[MAXSUBST];
			// The formatted text must fit in the MAXSUBST stack buffer before the '#' escapes are
			// expanded.
			Cla.vsprintf(buf, mask, p);
			dosubstitute(this, __out, buf);
			return __out._;
		}

		private void kill()
		{
			re = null;
		}

		public void assert(bool b)
		{
			if (!b)
				throw new InvalidClarionOperationException();
		}

		private sbyte OP(void* p) { return *((sbyte*)(p)); }
		/// <summary>
		/// Skips the 3-byte node header that starts with the opcode byte.
		/// </summary>
		private sbyte* OPERAND(sbyte* p) { return ((sbyte*)((p) + 3)); }



	}
}
