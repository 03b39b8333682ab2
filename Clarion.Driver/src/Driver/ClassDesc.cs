namespace Clarion.Driver
{
	/// <summary>	ClassDesc -- class to describe data ("type") information for Clarion variables.
	///
	/// The point behind these descriptors is the support of generic utilities
	/// such as dump, display, edit and debugger.
	/// </summary>
	public struct ClassDesc : IClassDesc, i_field_list
	{
		public static unsafe ClassDesc* @new(byte* b, byte dyn)
		{
			return new ClassDesc_(b, dyn).@_;
		}
		public static unsafe ClassDesc* @new(byte* b)
		{
			return new ClassDesc_(b).@_;
		}
		public static unsafe ClassDesc* @new()
		{
			return new ClassDesc_().@_;
		}

		/// <summary>
		/// ClassDesc::~ClassDesc
		/// </summary>
		public void delete()
		{
			this.That.delete();
		}
		#region partial struct ClassDesc

		/// <summary>
		/// The address of the embedded field_list serves as this struct's identity when mapped back
		/// to its owner.
		/// </summary>
		public unsafe ClassDesc* @_ => (ClassDesc*)field_list.@_;

		private unsafe ClassDesc_ That => (ClassDesc_)(__Cla_Class.This((ulong)@_));

		private unsafe uint NFIELDS(byte* gtype)
		{
			return That.NFIELDS(gtype);
		}

		private unsafe void Build(byte* b, byte dyn)
		{
			That.Build(b, dyn);
		}

		/// <summary>
		/// ClassDesc::definition
		/// Return pointer to class definition.
		/// </summary>
		/// <returns></returns>
		public unsafe void* Definition()
		{
			return That.Definition();
		}

		/// <summary>
		/// ClassDesc::definition
		///
		///     Places the pointer to the definition into a pointer passed as
		///	arg.
		/// </summary>
		/// <param name="target"></param>
		public unsafe void Definition(ref byte* target)
		{
			That.Definition(ref target);
		}

		/// <summary>
		/// NFields ...
		/// </summary>
		public uint NFields()
		{
			return That.NFields();
		}

		public unsafe field_descriptor* Field(uint i)
		{
			return That.Field(i);
		}

		public unsafe field_descriptor* FieldDesc(uint i)
		{
			return That.FieldDesc(i);
		}

		private void build()
		{
			That.build();
		}

		private uint build(ref InByteStream bs, uint fldno)
		{
			return That.build(ref bs, fldno);
		}

		public void init(byte dyn)
		{
			That.init(dyn);
		}

		/// <summary>
		/// FieldNum - ...
		/// </summary>
		public unsafe uint FieldNum(sbyte* fldname)
		{
			return That.FieldNum(fldname);
		}

		/// <summary>
		/// FieldName ...
		/// </summary>
		/// <param name="i">  </param>
		/// <returns> "" if there's no such field
		/// </returns>
		public unsafe sbyte* FieldName(uint i)
		{
			return That.FieldName(i);
		}

		/// <summary>
		/// FieldLabel ...
		/// </summary>
		/// <param name="i">  </param>
		/// <returns> "" if there's no such field
		/// </returns>
		public unsafe sbyte* FieldLabel(uint i)
		{
			return That.FieldLabel(i);
		}

		/// <summary>
		/// FieldComment ...
		/// </summary>
		/// <param name="i">  </param>
		/// <returns> "" if there's no such field
		/// </returns>
		public unsafe sbyte* FieldComment(uint i)
		{
			return That.FieldComment(i);
		}

		/// <summary>check parameters</summary>
		/// <param name="i">field</param>
		/// <param name="m">data area</param>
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

#pragma warning disable 169
		/// <summary>generic field list, providing just a simple external interface</summary>
		private field_list field_list;
		private unsafe field_descriptor* _fields;
		private uint _nfields;
		/// <summary>
		/// Nonzero when the descriptor owns its field memory and must free it.
		/// </summary>
		private byte _freemem;

		public unsafe byte* @base { get => field_list.@base; set => field_list.@base = value; }
		public unsafe field_descriptor* fields { get => _fields; set => _fields = value; }
		public uint nfields { get => _nfields; set => _nfields = value; }
		public byte freemem { get => _freemem; set => _freemem = value; }
#pragma warning restore 169
	}
}
