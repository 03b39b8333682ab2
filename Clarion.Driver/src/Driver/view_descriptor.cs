/*
 * Encodes a view definition into a byte block: its files, their joins, the join keys or
 * conditions, projected fields and flags. The block is read back for navigation and printed as
 * VIEW source text. view_descriptor holds the cursor finger, the block start, the current nesting
 * depth and a per-depth table of pointers into the block; its members forward to view_descriptor_,
 * whose subclasses supply extend_block, error and out_char. Writing goes through make_state, which
 * only moves forward through waiting, components, flags, fields and joins, appending each section
 * as it passes. Readers step into and out of nested joins with set_join and unset_join.
 */
namespace Clarion.Driver
{
	public unsafe partial struct view_descriptor : i_view_descriptor
	{
		private sbyte* _finger;
		
		public sbyte* finger
		{
			get
			{
				return _finger;
			}
			set
			{
				_finger = value;
			}
		}
		private sbyte* _inblock;
		
		public sbyte* inblock
		{
			get
			{
				return _inblock;
			}
			set
			{
				_inblock = value;
			}
		}
		private sbyte _expected_components;
		
		public sbyte expected_components
		{
			get
			{
				return _expected_components;
			}
			set
			{
				_expected_components = value;
			}
		}
		private sbyte _outtab;
		
		public sbyte outtab
		{
			get
			{
				return _outtab;
			}
			set
			{
				_outtab = value;
			}
		}
		private sbyte _dotab;
		
		public sbyte dotab
		{
			get
			{
				return _dotab;
			}
			set
			{
				_dotab = value;
			}
		}
		private sbyte _curnest;
		
		public sbyte curnest
		{
			get
			{
				return _curnest;
			}
			set
			{
				_curnest = value;
			}
		}
		private wait_type _waiting;
		
		public wait_type waiting
		{
			get
			{
				return _waiting;
			}
			set
			{
				_waiting = value;
			}
		}
		public fixed byte _nest[80];
		/// <summary>
		/// Raw storage viewed as an array of tag_nest records indexed by curnest, each pointing at
		/// one level's component count, field count and join count in the block.
		/// </summary>
		public tag_nest* nest { get { fixed (byte* p = _nest) return (tag_nest*)p; } }
		
		public void delete()
		{
			That.delete();
		}
		
		/// <summary>
		/// Recovers the view_descriptor_ object for this struct's address so each member below can
		/// forward to it.
		/// </summary>
		private view_descriptor_ That
		{
			get
			{
				return ((view_descriptor_)__Cla_Class.This((ulong)@_));
			}
		}
		public void extend_block(uint n)
		{
			That.extend_block(n);
		}
		public void error(uint n)
		{
			That.error(n);
		}
		public void out_char(sbyte c)
		{
			That.out_char(c);
		}
		public sbyte joins()
		{
			return That.joins();
		}
		public void set_join(sbyte n)
		{
			That.set_join(n);
		}
		public void unset_join()
		{
			That.unset_join();
		}
		public ushort fields()
		{
			return That.fields();
		}
		public void join(sbyte components)
		{
			That.join(components);
		}
		public sbyte components()
		{
			return That.components();
		}
		public ushort field(ushort n)
		{
			return That.field(n);
		}
		public ushort memo(ushort n)
		{
			return That.memo(n);
		}
	}
	public unsafe abstract partial class view_descriptor_ : __Cla_Class
	{
		/// <summary>
		/// The deepest usable nesting index is MAX_NEST-1; join and set_join report VERR_MAXNEST
		/// instead of going deeper.
		/// </summary>
		private const int MAX_NEST = 20;
		
		private const int VERR_BADSEQUENCE = 1;
		private const int VERR_COMPONENTS = 2; // too many components in the join!
		private const int VERR_UNSET = 3;
		private const int VERR_SET = 4;
		private const int VERR_MAXNEST = 5;
		private const int VERR_BIGNUM = 6; // you've used a view component out of bounds...
		private const int VERR_NOFIELD = 7;
		/// <summary>
		/// These sentinels all equal 0xFFFF. A field count of ALL_FIELDS means no projection, so
		/// every field is used, and a field entry with that value marks a memo entry whose memo
		/// number follows it.
		/// </summary>
		private const ushort NOT_A_FIELD = unchecked((ushort)(-1));
		private const ushort NOT_A_MEMO  = unchecked((ushort)(-1));
		private const byte JOIN_CONDITION     = unchecked((byte)(-1));
		private const ushort ALL_FIELDS   = unchecked((ushort)(-1));
		
		// These are the sizes of the fields in to the file block.
		private const int JSIZE  = 1;
		private const int FSIZE  = 2;
		private const int CSIZE  = 1;
		private const int FTSIZE = 2;
		private const int FLAGSIZE = 1;
		
		public abstract void extend_block(uint n);
		public abstract void error(uint n);
		public abstract void out_char(sbyte c);
		
		public view_descriptor* @_
		{
			get
			{
				return ((view_descriptor*)(an));
			}
		}
		
		/// <summary>
		/// Must be called before writing or reading: both cursors start at block, and depth 0's
		/// component pointer is set there.
		/// </summary>
		public void setup(sbyte* block)
		{
			@_->inblock = block;
			@_->finger  = block;
			@_->curnest = 0;
			@_->waiting = wait_type.st_waiting;
			@_->nest[@_->curnest].component_count = @_->finger;
		}
		
		/// <summary>
		/// The first FILE opens the top level with no key components expected; any later FILE is
		/// handled as a join with no components.
		/// </summary>
		public void file()
		{
			if (@_->waiting == wait_type.st_waiting)
			{ // top of the heap
				@_->expected_components = 0;
				make_state(wait_type.st_components);
				// combine the two steps, since you aren't really 
				// guaranteed a component for a JOIN, which is the only sensible
				// way to get here....
			}
			else
			{ // Joins
				join(0);
			}
		}

		/// <summary>
		/// Closes the current level's components, flags and fields and counts one more join in its
		/// join-count byte. It then opens a fresh level with its own component-count byte that
		/// expects the given number of key components.
		/// </summary>
		public void join(sbyte components)
		{
			// Create entry for the JOINs header (the state being just opened).
			make_state(wait_type.st_joins); // Gotta have some to join!
			(*@_->nest[@_->curnest].join_count)++;
			if (@_->curnest == MAX_NEST-1)
				error(VERR_MAXNEST);
			else
				@_->curnest++;
			@_->expected_components = components;
			@_->waiting = wait_type.st_waiting;
			make_state(wait_type.st_components);
		}
		
		/// <summary>
		/// Replaces the key component list with a condition: the count byte becomes JOIN_CONDITION
		/// and the NUL-terminated text follows it. A second call on the same level is reported as
		/// VERR_COMPONENTS.
		/// </summary>
		public void join_condition(sbyte* condition)
		{
			if ((byte)(*@_->nest[@_->curnest].component_count) == 
				(byte)JOIN_CONDITION)
				error(VERR_COMPONENTS);
			*@_->nest[@_->curnest].component_count = unchecked((sbyte)JOIN_CONDITION);
			@_->expected_components = 0;
			extend_block((uint)(mem.strlen((void*)condition)+1));
			mem.strcpy((void*)@_->finger, (void*)condition);
			@_->finger += (mem.strlen((void*)@_->finger)+1);
		}
		
		/// <summary>
		/// Appends one 2-byte field number and bumps the component count; more components than join
		/// announced, or a call outside the components state, is reported.
		/// </summary>
		public void join_component(ushort n)
		{
			if (@_->waiting != wait_type.st_components)
				error(VERR_BADSEQUENCE);
			if (@_->expected_components == 0)
				error(VERR_COMPONENTS);
			else
				@_->expected_components--;
			(*@_->nest[@_->curnest].component_count) ++;
			extend_block(FTSIZE);
			
			*((ushort*)(@_->finger)) = n;

			@_->finger += FTSIZE;
		}
		
		/// <summary>
		/// The field count starts as ALL_FIELDS, so the first projection sets it to 1 instead of
		/// wrapping it to 0, and later ones add 1. For example, projecting fields 5 then 7 leaves a
		/// count of 2 followed by 5 and 7.
		/// </summary>
		public void project_field(ushort n)
		{
			make_state(wait_type.st_fields);
			if (*@_->nest[@_->curnest].field_count == ALL_FIELDS)
				*@_->nest[@_->curnest].field_count = 1;
			else (*@_->nest[@_->curnest].field_count)++;
			extend_block(FTSIZE);
			*((ushort*)(@_->finger)) = n;

			@_->finger += FTSIZE;
		}
		
		/// <summary>
		/// A memo entry takes 4 bytes: an ALL_FIELDS marker counted as one field, then the memo
		/// number; skip_fields and memo rely on this layout.
		/// </summary>
		public void project_memo(ushort n)
		{
			project_field(ALL_FIELDS);
			extend_block(FTSIZE);
			*((ushort*)(@_->finger)) = n;

			@_->finger += FTSIZE;
		}
		
		public void project_all()
		{
			make_state(wait_type.st_joins);
		}
		
		/// <summary>
		/// In the flags state the byte just before finger is the flags byte, so the bits are OR-ed
		/// into it.
		/// </summary>
		public void set_flag(sbyte b)
		{
			make_state(wait_type.st_flags);
			@_->finger[-1] |= b;
		}
		
		/// <summary>
		/// Seals the current level and pops back to its parent. At depth 0 it instead rewinds the
		/// top level's pointer to the block start, so reading begins from the top.
		/// </summary>
		public void unset_join()
		{
			// Seal off the field and joins portions of this tainted wreck....
			if (@_->waiting != wait_type.st_waiting)
				make_state(wait_type.st_joins); 
			if (@_->curnest == 0) // top of chain
			{
				@_->waiting = wait_type.st_waiting; // Not really, but very close...
				@_->nest[0].component_count = @_->inblock;
			}
			else @_->curnest--;
		}
		
		/// <summary>
		/// Moves into the n-th nested join of the current level, while n of 0 leaves it unchanged.
		/// From the level's start it skips the components, flags and field list, steps past the
		/// join count and skips n-1 whole join records. It then pushes a level at that record, and
		/// it is only allowed once writing is sealed.
		/// </summary>
		public void set_join(sbyte n)
		{
			if (@_->waiting != wait_type.st_waiting) // Don't allow while joins in process
				error(VERR_BADSEQUENCE);
			
			if (n != 0)
			{
				@_->finger = @_->nest[@_->curnest].component_count;
				// Move the finger to the joinheader
				skip_tojoins();
				@_->finger++;
				while (--n != 0)
					skip_joinrec();
				if (@_->curnest == MAX_NEST-1)
					error(VERR_MAXNEST);
				else @_->curnest++;
				@_->nest[@_->curnest].component_count = @_->finger;
			}
		}
		
		public sbyte get_flags()
		{
			@_->finger = @_->nest[@_->curnest].component_count;
			skip_toflags();
			return *@_->finger;
		}
		
		public ushort fields()
		{
			@_->finger = @_->nest[@_->curnest].component_count;
			skip_tofields();
			return *((ushort*)(@_->finger));
		}
		
		/// <summary>
		/// Calls fields first, both for the range check and to place finger on the count, then
		/// skips n-1 entries, where memo entries take 4 bytes. Out-of-range numbers are reported
		/// and give 0.
		/// </summary>
		public ushort field(ushort n)
		{
			if (n == 0 || n > fields())
			{
				error(VERR_BIGNUM);
				return 0;
			}
			@_->finger += FTSIZE;
			skip_fields(n-1u);
			return *((ushort*)@_->finger);
		}
		
		/// <summary>
		/// A regular field number means there is no memo. For a memo marker, finger still points at
		/// the marker after field, so the memo number sits 2 bytes further on.
		/// </summary>
		public ushort memo(ushort n)
		{
			if (field(n) != NOT_A_FIELD)
				return NOT_A_MEMO;
			return *((ushort*)(@_->finger + 2));
		}
		
		// JOIN Functions....
		public sbyte joins()
		{
			@_->finger = @_->nest[@_->curnest].component_count;
			skip_tojoins();
			return *@_->finger;
		}
		
		// Returns pointer to string or NULL if key join.
		public sbyte* condition()
		{
			// A count byte of JOIN_CONDITION means the condition text starts right after it;
			// otherwise the join is by key components.
			if ((byte)(*@_->nest[@_->curnest].component_count) == 
				(byte)JOIN_CONDITION)
				return ((@_->nest[@_->curnest].component_count + 1));
			else
				return null;
		}
		
		/// <summary>
		/// Returns the raw count byte, which for a condition join is JOIN_CONDITION as a signed
		/// byte rather than a count.
		/// </summary>
		public sbyte components()
		{
			return *@_->nest[@_->curnest].component_count;
		}
		
		public ushort component(sbyte n)
		{
			if (n == 0 || n > components())
			{
				error(VERR_BIGNUM);
			}
			@_->finger = @_->nest[@_->curnest].component_count + 1;
			return ((ushort*)@_->finger)[n-1];
		}
		
		/// <summary>
		/// Printing reads the block from depth 0 and needs a sealed block, since set_join reports
		/// VERR_BADSEQUENCE otherwise.
		/// </summary>
		public void print()
		{
			OutSetTab(0);
			OutText(C("VIEW(FILE)"));
			OutLine();
			
			OutSetTab(2);
			print_join();
			OutSetTab(-2);
			OutText(C("END"));
			OutLine();
		}
		
		/// <summary>
		/// Prints the current level's projection, then handles each join in turn: set_join pushes
		/// it, its header is printed and the method recurses into it. unset_join pops back, so
		/// joins() counts the parent's joins again at the next loop test.
		/// </summary>
		public void print_join()
		{
			set_join(0);
			if (fields() != ALL_FIELDS)
			{
				OutText(C("PROJECT("));
				for (uint i = 1; i <= fields(); i++)
				{
					if (i-1 > 0)
						OutText(C(","));
					
					ushort memloc = memo((ushort)i);
					if (memloc != NOT_A_MEMO)
					{
						OutText(C("MEMO(")); OutNumber(memloc);
						OutText(C(")"));
					}
					else
					{
						OutText(C("FIELD(")); OutNumber(field((ushort)i)); OutText(C(")"));
					}
				}
				OutText(C(")"));
				OutLine();
			}
			for (uint i = 0; i < joins(); i++)
			{
				set_join((sbyte)(i + 1));
				// Output the JOIN line.
				OutText(C("JOIN("));
				if (condition() != null)
				{
					OutText(C("\"")); OutText(condition()); OutText(C("\")"));
				}
				else
				{
					OutText(C("KEY"));
					for (uint j = 1; j <= components(); j++)
					{
						OutText(C(",FIELD(")); OutNumber(component((sbyte)j)); OutText(C(")"));
					}
					OutText(C(")"));
				}
				// Any nonzero flags byte is printed as INNER.
				if (get_flags() != 0)
				{
					OutText(C(",INNER"));
				}
				OutLine();
				OutSetTab(2);
				print_join();
				OutSetTab(-2);
				OutText(C("END"));
				OutLine();
				unset_join();
			}
		}

		// CLASS Navigation functions....
		private void skip_joinrec()
		{
			// Skips one complete join record, including all of its nested join records
			// recursively, and leaves finger just past it.
			skip_tojoins();

			// First step, move past join header
			byte rescount = *((byte*)@_->finger++); // now this->finger == JOIN LIST

			// Next step: skip past each nested join.
			while (rescount-- != 0)
				skip_joinrec();
		}
		
		/// <summary>
		/// Leaves finger on the join-count byte; an ALL_FIELDS count has no field list to skip.
		/// </summary>
		private void skip_tojoins()
		{
			skip_tofields();

			// Move past field count
			ushort fieldcount = *((ushort*)@_->finger);
			@_->finger += FTSIZE;

			// Move past field list (already knows that this is a list)
			if (fieldcount != ALL_FIELDS)
				skip_fields(fieldcount); // Only if it is a relative record...
		}
		
		private void skip_tofields()
		{
			skip_toflags();

			// Move past flags
			@_->finger += FLAGSIZE;
		}
		
		/// <summary>
		/// Each entry is 2 bytes, or 4 for a memo marker, so n counts entries, not bytes.
		/// </summary>
		private void skip_fields(uint n)
		{
			while (n-- != 0)
			{
				ushort field = *((ushort*)@_->finger);
				@_->finger += FTSIZE;

				if (field == ALL_FIELDS) // You're dealing with memo fields, not just a key
					@_->finger += FTSIZE; // Move past the key and the file
			}
		}
		
		private void null_join() // used for NO JOINS at all.
		{
			make_state(wait_type.st_joins);
		}
		
		// Only increments state - doesn't decrement but uses UNSETJOIN for that.
		private void make_state(wait_type target)
		{
			// Walks forward one state at a time, appending the section owned by the state being
			// left: the 1-byte component count, the flags byte, the 2-byte field count preset to
			// ALL_FIELDS, then the join count. A request for an earlier state is reported and
			// writes nothing. For example, going from st_components to st_joins writes 1+2+1 = 4
			// bytes.
			if (@_->waiting > target)
			{
				error(VERR_BADSEQUENCE);
				return;
			}
			while (@_->waiting < target)
			{
				switch (@_->waiting)
				{
					case wait_type.st_waiting:
						extend_block(1);
						@_->nest[@_->curnest].component_count = @_->finger;
						*@_->nest[@_->curnest].component_count = 0;

						@_->finger += CSIZE;
						break;
					
					case wait_type.st_components:
						extend_block(JSIZE);
						*@_->finger++ = 0;
						break;
					
						
					case wait_type.st_flags:
						extend_block(2);
						@_->nest[@_->curnest].field_count = (ushort*)@_->finger;
						@_->finger += 2;
						*@_->nest[@_->curnest].field_count = ALL_FIELDS;
						break;
						
					case wait_type.st_fields:
						extend_block(CSIZE);
						@_->nest[@_->curnest].join_count = @_->finger;
						@_->finger += JSIZE;
						*@_->nest[@_->curnest].join_count = 0;
						break;
				}
				@_->waiting++;
			}
		}
		
		/// <summary>
		/// Indentation is written lazily: at the start of a line, outtab spaces go out before the
		/// first text, then dotab stays cleared until OutLine sets it again.
		/// </summary>
		private void OutText(sbyte* s)
		{
			if (@_->dotab != 0)
			{
				for (sbyte i = (sbyte)@_->outtab; i != 0; i--)
					out_char(32); /* 32 is an ascII space. */
				@_->dotab = 0;
			}
			while (*s != 0)
				out_char(*s++);
		}
		
		/// <summary>
		/// Recurses on n/10 first so digits come out most significant first: 305 prints 3, 0, 5.
		/// </summary>
		private void OutNumber(uint n)
		{
			if (n >= 10)
				OutNumber((uint)(n / 10));
			out_char((sbyte)((n % 10) + '0'));
		}
		
		/// <summary>
		/// dotab is cleared first so the line break itself is not indented.
		/// </summary>
		private void OutLine()
		{
			@_->dotab = 0;
			OutText(C("\r\n"));
			@_->dotab = 1;
		}
		
		/// <summary>
		/// Zero resets the indentation and any other value shifts it relatively, as print does with
		/// +2 and -2 around nested sections.
		/// </summary>
		private void OutSetTab(sbyte tab)
		{
			if (tab != 0)
				@_->outtab += tab;
			else @_->outtab = 0;
		}

		protected view_descriptor_()
		{
		}
	}
}
