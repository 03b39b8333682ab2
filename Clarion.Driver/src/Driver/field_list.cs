using System;

namespace Clarion.Driver
{
	/// <summary>
	/// field_list -
	/// generic field list, providing just a simple external interface
	/// </summary>
	public partial struct field_list : i_field_list
	{
		public void delete()
		{
			this.That.delete();
		}

		#region partial struct field_list

		private unsafe field_list_ That => (field_list_)(__Cla_Class.This((ulong)@_));

		public uint NFields()
		{
			return That.NFields();
		}

		public unsafe field_descriptor* Field(uint i)
		{
			return That.Field(i);
		}

		public unsafe uint FieldNum(sbyte* fldname)
		{
			return That.FieldNum(fldname);
		}

		public unsafe sbyte* FieldName(uint i)
		{
			return That.FieldName(i);
		}

		public unsafe sbyte* FieldLabel(uint i)
		{
			return That.FieldLabel(i);
		}

		public unsafe sbyte* FieldComment(uint i)
		{
			return That.FieldComment(i);
		}

		public unsafe VarUfo* Field2Ufo(uint i, void* m)
		{
			return That.Field2Ufo(i, m);
		}

		public unsafe VarUfo* Field2Ufo(uint i, void* m, uint dim)
		{
			return That.Field2Ufo(i, m, dim);
		}

		public unsafe byte* GroupDesc(uint i)
		{
			return That.GroupDesc(i);
		}

		public void Print(TextPrinter pr)
		{
			That.Print(pr);
		}
		#endregion

		#region Fields

		private unsafe global::System.Byte* _base;

		public unsafe byte* @base { get => _base; set => _base = value; }
		#endregion
	}

	public abstract class field_list_ : __Cla_Class
	{
		protected field_list_() { }

		public abstract uint NFields();
		public abstract unsafe field_descriptor* Field(uint i);

		public unsafe field_list* @_ => (field_list*)(an);

		/// <summary>
		/// field_list_ methods
		///
		///	FieldNum - number of field known by its name.  Case insensitive.
		/// </summary>
		/// <param name="fldname">name or label of field</param>
		/// <returns>
		///	zero means not found.
		/// </returns>
		public unsafe uint FieldNum(sbyte* fldname)
		{
			if(null != fldname && 0!=(*fldname))
			{
				uint tot = NFields();
				for(uint i = 0; i < tot; i++)
				{
					sbyte* fi = FieldName(i + 1);
					sbyte* lb = FieldLabel(i + 1);
					if(0==mem.stricmp(fi, fldname) || (null != lb && 0==mem.stricmp(lb, fldname)))
					{
						return i + 1;
					}
				}
			}
			return 0;
		}
	

		/// <summary>
		/// FieldName - Use comment field if there's one available.
		/// </summary>
		/// <param name="i">number of field</param>
		/// <returns>"" if there's no such field</returns>
		public unsafe sbyte* FieldName(uint i)
		{
			sbyte* name;
			field_descriptor* fd;
			name = ZERO;
			fd = Field(i);
			if(null != fd)
			{
				// ZERO is the shared empty string, so comparing to it detects an absent property
				// without reading characters.
				if(null != fd->comment && fd->comment != ZERO)
				{
					name = fd->comment;
				}
				else if(null != fd->name && fd->name != ZERO)
				{
					name = fd->name;
				}
			}
			return name;
		}

		/// <summary>
		/// FieldLabel - Field name.
		/// </summary>
		/// <param name="i">number of field</param>
		/// <returns>"" if there is no such field</returns>
		public unsafe sbyte* FieldLabel(uint i)
		{
			field_descriptor* fd;
			fd = Field(i);
			// May return ZERO when the field has no name.
			if(null != fd)
			{
				return fd->name;
			}
			return ZERO;
		}

		/// <summary>
		/// FieldComment
		/// </summary>
		/// <param name="i">number of field</param>
		/// <returns>"" if there is no such field</returns>
		public unsafe sbyte* FieldComment(uint i)
		{
			field_descriptor* fd;
			fd = Field(i);
			if(null != fd)
			{
				return fd->comment;
			}
			return ZERO;
		}

		/// <summary>check parameters</summary>
		/// <param name="i">field</param>
		/// <param name="m">data area</param>
		public unsafe VarUfo* Field2Ufo(uint i, void* m)
		{
			return Field2Ufo(i, m, 0);
		}
		public unsafe VarUfo* Field2Ufo(uint i, void* m, uint dim)
		{
			field_descriptor* fd;
			fd = Field(i);
			if(null !=  fd)
			{
				return fd->field2ufo(m, dim);
			}
			return null;
		}

		/// <summary>
		/// GroupDesc
		/// If a field is a group, return a pointer to its nested field description.
		/// </summary>
		/// <param name="i">-- field number</param>
		/// <returns>null if field isn't an group or has no nested fields.</returns>
		public unsafe byte* GroupDesc(uint i)
		{
			field_descriptor* fd = Field(i);
			if(null != fd && fd->type == (byte)TypeKind.TYP_GROUP)
			{
				return fd->groupTypeDesc;
			}
			return null;
		}

		/// <summary>
		/// print_helper
		///
		/// Reconstruct the declaration of a data structure field.  It is
		/// used in printing Clarion-like self documentation from the debugger.
		/// </summary>
		/// <param name="pr">where to print</param>
		public unsafe void Print(TextPrinter pr)
		{
			int tab = 10;		/* spaces */
			int nested = 4;	/* spaces per level */
			uint tot = NFields();
			uint margin = (uint)tab;
			byte lev = 0;

			for(uint ithtoty = 0; ithtoty <= tot; ithtoty++)
			{
				field_descriptor* field = Field(ithtoty);
				assert(null != field);

				/* this part checks for ending-subgroups */
				while(lev > field->level)
				{
					margin -= (uint)nested;
					pr.print_chars((sbyte)' ', margin);
					pr.print_chars("END");
					pr.print_newline();
					--lev;
				}
				lev = field->level;

				uint nl = 0;
				// Top-level names are not printed, matching entry 0 having no label.
				if(0!=lev && 0!=(*field->name))
				{
					pr.print_chars(field->name);
					nl = (uint)mem.strlen(field->name);
				}

				/* put enough spaces between name and type */
				if(nl < margin)
				{
					pr.print_chars((sbyte)' ', margin - nl);
				}
				else
				{
					pr.print_char((sbyte)' ');
				}

				switch((TypeKind)field->type)
				{
					case TypeKind.TYP_REFERENCE:
						pr.print_chars("&(");
						pr.print_number(field->size);
						pr.print_char((sbyte)')');
						break;
					case TypeKind.TYP_GROUP:
						pr.print_chars("GROUP");
						margin += (uint)nested;
						break;
					case TypeKind.TYP_BYTE:
						pr.print_chars("BYTE");
						break;
					case TypeKind.TYP_USHORT:
						pr.print_char((sbyte)'U');
						goto case TypeKind.TYP_SHORT;
					case TypeKind.TYP_SHORT:
						pr.print_chars("SHORT");
						break;
					case TypeKind.TYP_BDATE:
						pr.print_chars("DATE");
						break;
					case TypeKind.TYP_BTIME:
						pr.print_chars("TIME");
						break;
					case TypeKind.TYP_ULONG:
						pr.print_char((sbyte)'U');
						goto case TypeKind.TYP_LONG;
					case TypeKind.TYP_LONG:
						pr.print_chars("LONG");
						break;
					case TypeKind.TYP_FLOAT:
						pr.print_char((sbyte)'S');
						goto case TypeKind.TYP_REAL;
					case TypeKind.TYP_REAL:
						pr.print_chars("REAL");
						break;
					case TypeKind.TYP_BFLOAT8:
						pr.print_chars("BFLOAT8");
						break;
					case TypeKind.TYP_BFLOAT4:
						pr.print_chars("BFLOAT4");
						break;
					case TypeKind.TYP_PDECIMAL:
						pr.print_char((sbyte)'P');
						goto case TypeKind.TYP_DECIMAL;
					case TypeKind.TYP_DECIMAL:
						pr.print_chars("DECIMAL(");
						// A decimal of size bytes holds size*2-1 digits, for example 5 bytes give
						// DECIMAL(9).
						pr.print_number(field->size * 2 - 1);
						if(0!=field->info)
						{
							pr.print_char((sbyte)',');
							pr.print_number(field->info);
						}
						pr.print_char((sbyte)')');
						break;
					case TypeKind.TYP_MEMO:
						pr.print_chars("MEMO(");
						pr.print_number(field->size);
						pr.print_char((sbyte)')');
						break;
					case TypeKind.TYP_STRING:
					case TypeKind.TYP_CSTRING:
					case TypeKind.TYP_PSTRING:
						if((TypeKind)field->type == TypeKind.TYP_PSTRING)
						{
							pr.print_char((sbyte)'P');
						}
						else if((TypeKind)field->type == TypeKind.TYP_CSTRING)
						{
							pr.print_char((sbyte)'C');
						}
						pr.print_chars("STRING(");
						// A picture string is printed instead of the length.
						if(0!=*field->picture)
						{
							pr.print_char((sbyte)'@');
							pr.print_chars(field->picture);
						}
						else
						{
							pr.print_number(field->size);
						}
						pr.print_char((sbyte)')');
						break;
				}
				if(0!=field->ndims)
				{
					byte i;
					pr.print_chars(",DIM(");
					// Dimensions print from the last stored to the first, so DIM shows them
					// reversed from storage order.
					for(i = field->ndims; i-- != 0; )
					{
						pr.print_number(field->dim[i]);
						if(i != 0)
							pr.print_char((sbyte)',');
					}
					pr.print_char((sbyte)')');
				}
				pr.print_newline();
			}
			/* close the groups still open at the end */
			while(lev > 0)
			{
				margin -= (uint)nested;
				pr.print_chars((sbyte)' ', margin);
				pr.print_chars("END");
				pr.print_newline();
				--lev;
			}
		}
	}
}
