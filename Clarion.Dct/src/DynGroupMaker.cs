/*
 * Uses Reflection.Emit to fill in a nested type derived from CGroup that implements IClaClass,
 * with one field per FieldInformation entry. AddMethods emits the two constructors and their
 * shared init method, field-by-field copy and clone, paired Store/Retrieve methods that walk a
 * CGroupBuffer at a running offset, and a constant size getter. CompleteGroups then creates this
 * type and, after it, each nested group type. The emit helpers share instance state instead of
 * parameters: doingRetrieve picks the direction, prefix steers how nested groups are constructed,
 * and dimsNeeded decides whether a loop counter local exists. Nested group fields are emitted by
 * their own DynGroupMaker (fld.groupMaker).
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Collections.Generic;
using System.Collections;

namespace Clarion.Dct {
	internal class DynGroupMaker {
		private TypeBuilder builder;
		private FieldBuilder extNames;
		private FieldBuilder fldNames;
		private IDynFileInput fileDef;
		private Hashtable externalNames;
		private List<FieldInformation> fields;
		/// <summary>
		/// Must be true whenever any field has dims &gt; 0, because GetDimCounter declares no
		/// counter local otherwise and DoDimLoop stores into that local.
		/// </summary>
		private bool dimsNeeded;
		/// <summary>
		/// Byte size of the whole group, baked as a constant into __CLA___GetSize.
		/// </summary>
		private int size;
		/// <summary>
		/// Read by DoStoreOrRetrieveFld and StoreOrRetrieveDimCode while they emit, so it has to be
		/// set before each AddStoreOrRetrieve call.
		/// </summary>
		private bool doingRetrieve;
		/// <summary>
		/// Set by AddInit and read by DoFld. When it is non-null, nested groups are built through
		/// their string constructor with this build-time value.
		/// </summary>
		private String prefix;
		private static ConstructorInfo decimalConstructor =null;
		private static ConstructorInfo ClaStringConstructor {
			get {
				if (claStringConstructor == null) {
					claStringConstructor = 
						typeof(ClaString).GetConstructor(new Type[] { typeof(int), typeof(ClaString.EStringKind) });
				}
				return claStringConstructor;
			}
		}
		private static ConstructorInfo claStringConstructor =null;
		private static MethodInfo loadTypeMethod =null;
		private static MethodInfo createInstanceMethod=null;
		/// <summary>
		/// Indexes typeType by type code. Codes 12 and 15–17, and any code at or past the table
		/// length (such as 22), give null.
		/// </summary>
		private static Type GetType(byte t) {
			if (t < typeType.Length) return typeType[t];
			return null;
		}

		/// <summary>
		/// Codes that are not listed, including 12 and 15–17, fall through to CGROUP.
		/// </summary>
		private static EClaType GetClaType(byte t) {
			switch(t) {
				case 10: return EClaType.CDECIMAL;
				case 11: return EClaType.CPDECIMAL;
				case 12: break;
				case 13: return EClaType.CBFLOAT4;
				case 14: return EClaType.CBFLOAT8;
				case 15: break;
				case 16: break;
				case 17: break;
				case 18: return EClaType.CSTRING;
				case 19: return EClaType.CCSTRING;
				case 20: return EClaType.CPSTRING;
			}
			return EClaType.CGROUP;
		}

		/// <summary>
		/// Emits the initial value for one field or array element after the caller has pushed the
		/// target (this, or array and index). Most codes leave a value for the caller to store.
		/// Codes 4 and 5 take the address and zero it in place, which consumes the target and
		/// leaves nothing to store.
		/// </summary>
		private void DoFld(ILGenerator generator, FieldInformation fld) {
			switch(fld.type) {
				case 1:
				case 2:
				case 3:
				case 6:
				case 7:
					// Codes 1, 2, 3, 6 and 7 are byte, short, ushort, int and uint in typeType,
					// and all of them start from an int32 zero.
					generator.Emit(OpCodes.Ldc_I4_0); 
					break;
				case 4:
				case 5: {
					// For an array element, ldelema consumes the array and index pushed by
					// InitDimCode. Otherwise ldflda consumes the this pushed in AddInit.
					if (fld.dims > 0) {
						generator.Emit(OpCodes.Ldelema, fld.netType);
					} else {
						generator.Emit(OpCodes.Ldflda, fld.builder);
					}
					Type temp;
					if (fld.type == 4) {
						temp = typeof(ClaDate);
					} else {
						temp = typeof(ClaTime);
					}
					// initobj zeroes the struct where it lies, which is why DoNonDimmedFld skips
					// stfld for codes 4 and 5.
					generator.Emit(OpCodes.Initobj, temp);
					break;
				}
				case 8:
					generator.Emit(OpCodes.Ldc_R4, (float)0);
					break;
				case 9:
				case 13:
				case 14:
					generator.Emit(OpCodes.Ldc_R8, (double)0);
					break;
				case 10:
				case 11: {
					// For arrays, the element address is pushed as well, so the new ClaDecimal
					// sits above it for SetElement.
					if (fld.dims > 0) {
						generator.Emit(OpCodes.Ldelema, typeof(ClaDecimal));
					}
					// Example: a size of 5 pushes 9, then fld.info, then kind 0 for code 10 or 1
					// for code 11, which matches the (int, int, EDecimalKind) constructor.
					EmitLdcI4(generator, fld.size * 2 -1);
					EmitLdcI4(generator, (int)fld.info);
					if (fld.type == 10) {
						generator.Emit(OpCodes.Ldc_I4_0);
					} else {
						generator.Emit(OpCodes.Ldc_I4_1);
					}
					if (decimalConstructor == null) {
						decimalConstructor =typeof(ClaDecimal).GetConstructor(new Type[]{typeof(int),typeof(int),typeof(ClaDecimal.EDecimalKind)});
					}
					generator.Emit(OpCodes.Newobj,decimalConstructor);
					break;
				}
				case 18:
				case 19:
				case 20:
					// Pushes the length and then the integer kind (0, 2 or 3 for codes 18, 19 and
					// 20) for ClaString(int, EStringKind).
					EmitLdcI4(generator, fld.size);
					switch(fld.type) {
						case 18: generator.Emit(OpCodes.Ldc_I4_0);
							break;
						case 19: generator.Emit(OpCodes.Ldc_I4_2);
							break;
						case 20: generator.Emit(OpCodes.Ldc_I4_3);
							break;
					}
					generator.Emit(OpCodes.Newobj, ClaStringConstructor);
					break;
				case 12:
				case 15:
				case 16:
				case 17:
				case 22:
				// Every other code, including 22, is a nested group. That group's
				// DefaultConstructor and StringConstructor stay null until its maker has run
				// AddConstructors, so nested makers must emit their methods before this init is
				// emitted.
				default:
					if (prefix == null) {
						ConstructorInfo scon = fld.groupMaker.DefaultConstructor;
						generator.Emit(OpCodes.Newobj, scon);
					} else {
						// The prefix is the constant given to AddConstructors at build time, not
						// the string passed to the outer constructor at run time.
						generator.Emit(OpCodes.Ldstr, prefix);
						ConstructorInfo scon = fld.groupMaker.StringConstructor;
						generator.Emit(OpCodes.Newobj, scon);
					}
					break;
			}
		}

		/// <summary>
		/// Emits counter = 0, a jump to the test, the body, then counter++ and a signed less-than
		/// test against dims. For example, dims 3 runs the body with 0, 1 and 2. Each field's loop
		/// reuses the same counter local, which is fine because the loops never nest.
		/// </summary>
		private void DoDimLoop(ILGenerator generator, FieldInformation fld, LocalBuilder dimCounter, LocalBuilder savedOffset, DimCode code) {
			Label post = generator.DefineLabel();
			Label top = generator.DefineLabel();

			generator.Emit(OpCodes.Ldc_I4_0);
			generator.Emit(OpCodes.Stloc_S, dimCounter);
			generator.Emit(OpCodes.Br, post);

			generator.MarkLabel(top);

			code(generator, fld, dimCounter, savedOffset);

			generator.Emit(OpCodes.Ldloc_S, dimCounter);
			generator.Emit(OpCodes.Ldc_I4_1);
			generator.Emit(OpCodes.Add);
			generator.Emit(OpCodes.Stloc_S, dimCounter);

			generator.MarkLabel(post);

			generator.Emit(OpCodes.Ldloc_S, dimCounter);
			EmitLdcI4(generator, fld.dims);
			generator.Emit(OpCodes.Blt, top);
		}
		/// <summary>
		/// Body emitters get the shared counter local and the savedOffset local.
		/// </summary>
		private delegate void DimCode(ILGenerator generator, FieldInformation fld, LocalBuilder dimCounter, LocalBuilder savedOffset);

		/// <summary>
		/// Pushes this.field and the counter, lets DoFld build the element value, then
		/// SetElement(false) stores it.
		/// </summary>
		private void InitDimCode(ILGenerator generator, FieldInformation fld, LocalBuilder dimCounter, LocalBuilder savedOffset) {
			//dims
			generator.Emit(OpCodes.Ldarg_0);
			generator.Emit(OpCodes.Ldfld, fld.builder);
			generator.Emit(OpCodes.Ldloc_S, dimCounter);
			DoFld(generator, fld);
			fld.SetElement(generator,false);
		}

		/// <summary>
		/// The caller has already pushed this. The array of netType with dims elements is made
		/// through GetTypeFromHandle and Array.CreateInstance and cast to the field's array type so
		/// that stfld matches. The loop then initialises each element.
		/// </summary>
		private void DoDimmedFld(ILGenerator generator, FieldInformation fld, LocalBuilder dimCounter, LocalBuilder savedOffset) {
			if (loadTypeMethod == null) {
				loadTypeMethod =
					typeof(Type).GetMethod("GetTypeFromHandle", new Type[]{typeof(RuntimeTypeHandle)});
			}
			if (createInstanceMethod == null) {
				createInstanceMethod =
					typeof(Array).GetMethod("CreateInstance", new Type[] {typeof(Type),typeof(int)});
			}
			generator.Emit(OpCodes.Ldtoken, fld.netType);
			generator.Emit(OpCodes.Call, loadTypeMethod);
			EmitLdcI4(generator, fld.dims);
			generator.Emit(OpCodes.Call, createInstanceMethod);
			generator.Emit(OpCodes.Castclass, fld.GetArrayType());
			generator.Emit(OpCodes.Stfld, fld.builder);
			DoDimLoop(generator, fld, dimCounter, savedOffset, new DimCode(this.InitDimCode));
		}

		private void DoNonDimmedFld(ILGenerator generator, FieldInformation fld) {
			DoFld(generator, fld);
			switch(fld.type) {
				default:
					generator.Emit(OpCodes.Stfld, fld.builder);
					break;
				case 4:
				case 5:
					break;
			}
		}

		/// <summary>
		/// Returns null when no field has dims, so no unused local is declared.
		/// </summary>
		private LocalBuilder GetDimCounter(ILGenerator generator) {
			if (dimsNeeded) {
				return generator.DeclareLocal(typeof(int));
			} else {
				return null;
			}
		}

		/// <summary>
		/// Private __CLA___ClaInit, called by both constructors after the base constructor. The
		/// string[] local must be declared first so that Stloc_0 and Ldloc_0 refer to it.
		/// </summary>
		private MethodInfo AddInit(String prefix) {
			MethodBuilder meth = builder.DefineMethod("__CLA___ClaInit",MethodAttributes.Private|MethodAttributes.HideBySig);
			ILGenerator generator = meth.GetILGenerator();
			generator.DeclareLocal(typeof(String[]));
			MethodInfo add;
			LocalBuilder dimCounter = GetDimCounter(generator);
			LocalBuilder savedOffset = generator.DeclareLocal(typeof(int));

			EmitLdcI4(generator, fields.Count);
			generator.Emit(OpCodes.Newarr,typeof(String));
			generator.Emit(OpCodes.Stloc_0);
			int loc = 0;
			foreach(FieldInformation fld in fields) {
				generator.Emit(OpCodes.Ldloc_0);
				EmitLdcI4(generator,loc);
				++loc;
				// Group fields enter the name list with "__CLA_CVar_" in front of their name.
				if (fld.type == 22) {
                    generator.Emit(OpCodes.Ldstr, "__CLA_CVar_" + fld.name);
				} else {
					generator.Emit(OpCodes.Ldstr, fld.name);
				}
				generator.Emit(OpCodes.Stelem_Ref);
			}
			generator.Emit(OpCodes.Ldloc_0);
			// Each construction rebuilds and replaces the static name array and the external-name
			// table.
			generator.Emit(OpCodes.Stsfld, fldNames);
			generator.Emit(OpCodes.Newobj, typeof(System.Collections.Hashtable).GetConstructor(Type.EmptyTypes));
			generator.Emit(OpCodes.Stsfld, extNames);
			add = typeof(Hashtable).GetMethod("Add", new Type[]{typeof(Object),typeof(Object)});
			// The index restarts and counts every field, skipped ones included, so each key equals
			// the field's position in the name array. Example: A, B (no extName), C (extName "X")
			// gives key 2 mapped to "X".
			loc = 0;
			foreach(FieldInformation fld in fields) {
				if (fld.extName != null) {
					// Group fields get no entry even when they have an extName.
					if (fld.type != 22) {
						generator.Emit(OpCodes.Ldsfld, extNames);
						EmitLdcI4(generator,loc);
						generator.Emit(OpCodes.Box, typeof(int));
						generator.Emit(OpCodes.Ldstr, fld.extName);
						generator.Emit(OpCodes.Callvirt, add);
					}
				}
				++loc;
			}
			// Must be set before the next loop, because DoFld reads it for nested groups.
			this.prefix = prefix;

			foreach(FieldInformation fld in fields) {
				// Pushed once per field and consumed by stfld, ldflda or the array stfld.
				generator.Emit(OpCodes.Ldarg_0);
				if (fld.dims > 0) {
					DoDimmedFld(generator, fld, dimCounter, savedOffset);
				} else {
					DoNonDimmedFld(generator, fld);
				}
			}
			generator.Emit(OpCodes.Ret);
			return meth;
		}

		private ConstructorBuilder defaultConstructor =null;
		private ConstructorBuilder stringConstructor =null;
		/// <summary>
		/// Builds a parameterless constructor and a string constructor. Each one calls the matching
		/// CGroup constructor and then init.
		/// </summary>
		private void AddConstructors(string prefix) {
			MethodInfo init = AddInit(prefix);
			ConstructorBuilder cons;
			ILGenerator cilgen;

			cons = builder.DefineConstructor(
				MethodAttributes.FamANDAssem | MethodAttributes.Family
				| MethodAttributes.HideBySig,
				CallingConventions.Standard | CallingConventions.HasThis,
				Type.EmptyTypes);
			defaultConstructor = cons;
			cilgen = cons.GetILGenerator();
			cilgen.Emit(OpCodes.Ldarg_0);
			// The base constructor must run before init fills the fields.
			cilgen.Emit(OpCodes.Call, typeof(CGroup).GetConstructor(Type.EmptyTypes));
			cilgen.Emit(OpCodes.Ldarg_0);
			cilgen.Emit(OpCodes.Call, init);
			cilgen.Emit(OpCodes.Ret);

			Type[] conargs = new Type[1];
			conargs[0] = typeof(string);
			ConstructorInfo baseCons = typeof(CGroup).GetConstructor(conargs);

			cons = builder.DefineConstructor(
				MethodAttributes.FamANDAssem | MethodAttributes.Family
				| MethodAttributes.HideBySig,
				CallingConventions.Standard | CallingConventions.HasThis,
				conargs);
			stringConstructor = cons;
			cilgen = cons.GetILGenerator();
			cilgen.Emit(OpCodes.Ldarg_0);
			cilgen.Emit(OpCodes.Ldarg_1);
			// The runtime string goes only to CGroup(string). Nested groups still get the
			// build-time prefix baked into init.
			cilgen.Emit(OpCodes.Call, baseCons);
			cilgen.Emit(OpCodes.Ldarg_0);
			cilgen.Emit(OpCodes.Call,  init);
			cilgen.Emit(OpCodes.Ret);
		}

		/// <summary>
		/// Strings and groups are copied into the existing object by calling a method on this field
		/// with the source's field, so object identity is kept. Other fields copy the value
		/// straight from local 0, the cast source.
		/// </summary>
		private void DoCopyFld(ILGenerator generator, FieldInformation fld) {
			generator.Emit(OpCodes.Ldarg_0);
			if (fld.IsStringOrGroup) {
				generator.Emit(OpCodes.Ldfld, fld.builder);
				generator.Emit(OpCodes.Ldloc_0);
				generator.Emit(OpCodes.Ldfld, fld.builder);
				if (fld.type == 22) {
					generator.Emit(OpCodes.Callvirt, FieldInformation.CopyFromMethod);
				} else {
					generator.Emit(OpCodes.Callvirt, FieldInformation.AssignStringMethod);
				}
			}else {
				generator.Emit(OpCodes.Ldloc_0);
				generator.Emit(OpCodes.Ldfld, fld.builder);
				generator.Emit(OpCodes.Stfld, fld.builder);
			}
		}

		/// <summary>
		/// Pushes the destination: an element reference for strings and groups, an element address
		/// for decimals, and otherwise just the array and index. It then pushes the source element
		/// and leaves storing to SetElement(true).
		/// </summary>
		private void CopyDimCode(ILGenerator generator, FieldInformation fld, LocalBuilder dimCounter, LocalBuilder savedOffset) {
			generator.Emit(OpCodes.Ldarg_0);
			generator.Emit(OpCodes.Ldfld, fld.builder);
			generator.Emit(OpCodes.Ldloc_S, dimCounter);
			if (fld.IsStringOrGroup) {
				generator.Emit(OpCodes.Ldelem_Ref);
			} else if (fld.IsDecimal) {
				generator.Emit(OpCodes.Ldelema, typeof(ClaDecimal));
			}
			generator.Emit(OpCodes.Ldloc_0);
			generator.Emit(OpCodes.Ldfld, fld.builder);
			generator.Emit(OpCodes.Ldloc_S, dimCounter);
			fld.GetElement(generator);
			fld.SetElement(generator, true);
		}

		/// <summary>
		/// ___CLA_CopyFrom (three underscores) casts the argument to the built type, lets the
		/// CGroup base copy run, then copies each field.
		/// </summary>
		private void AddCopyFrom() {
			Type[] args = new Type[1];
			args[0] = typeof(object);
			MethodBuilder meth = builder.DefineMethod("___CLA_CopyFrom",MethodAttributes.FamANDAssem|MethodAttributes.Family|MethodAttributes.Virtual|MethodAttributes.HideBySig,typeof(void),args);
			ILGenerator generator = meth.GetILGenerator();
			// Declared first, so it is local 0 and typed as the built type.
			generator.DeclareLocal(builder);
			LocalBuilder dimCounter = GetDimCounter(generator);
			LocalBuilder savedOffset = generator.DeclareLocal(typeof(int));

			generator.Emit(OpCodes.Ldarg_1);
			generator.Emit(OpCodes.Castclass, builder);
			generator.Emit(OpCodes.Stloc_0);
			
			generator.Emit(OpCodes.Ldarg_0);
			generator.Emit(OpCodes.Ldarg_1);
			generator.Emit(OpCodes.Call, typeof(CGroup).GetMethod("___CLA_CopyFrom"));

			foreach(FieldInformation fld in fields) {
				if (fld.dims > 0) {
					DoDimLoop(generator, fld, dimCounter, savedOffset, new DimCode(this.CopyDimCode));
				} else {
					DoCopyFld(generator, fld);
				}
			}
			generator.Emit(OpCodes.Ret);
		}

		/// <summary>
		/// Explicit implementation of IClaClass.__CLA_CopyFrom (two underscores), bound through
		/// DefineMethodOverride. It forwards to CGroup.__CLA_CopyFrom with a non-virtual call.
		/// </summary>
		private void AddICopyFrom() {
			Type[] args = new Type[1];
			args[0] = typeof(object);
			MethodBuilder impl = builder.DefineMethod("Clarion.IClaClass.__CLA_CopyFrom",
				MethodAttributes.Private |	MethodAttributes.HideBySig | MethodAttributes.Virtual | MethodAttributes.VtableLayoutMask,
				typeof(void), args);
			ILGenerator generator =  impl.GetILGenerator();
			generator.Emit(OpCodes.Ldarg_0);
			generator.Emit(OpCodes.Ldarg_1);
			generator.Emit(OpCodes.Call, typeof(CGroup).GetMethod("__CLA_CopyFrom"));
			generator.Emit(OpCodes.Ret);
			builder.DefineMethodOverride(impl, typeof(IClaClass).GetMethod("__CLA_CopyFrom",args));
		}

		private static MethodInfo cloneArrayFunc = null;
		/// <summary>
		/// Each MethodInfo here is looked up once and cached in a static field.
		/// </summary>
		private static MethodInfo CloneArrayMethod {
			get {
				if (cloneArrayFunc == null) {
					cloneArrayFunc = typeof(Array).GetMethod("Clone");
				}
				return cloneArrayFunc;
			}
		}
		private static MethodInfo cloneStringFunc = null;
		private static MethodInfo CloneStringMethod {
			get {
				if (cloneStringFunc == null) {
					cloneStringFunc = typeof(ClaString).GetMethod("Clone");
				}
				return cloneStringFunc;
			}
		}
		private static MethodInfo cloneGroupFunc = null;
		private static MethodInfo CloneGroupMethod {
			get {
				if (cloneGroupFunc == null) {
					cloneGroupFunc = typeof(CGroup).GetMethod("__CLA____Clone");
				}
				return cloneGroupFunc;
			}
		}

		/// <summary>
		/// Runs after the array itself was cloned. It stores into the copy's element i a clone of
		/// this element i, using callvirt so a nested group's own override runs, then casts back to
		/// the element type for stelem.ref.
		/// </summary>
		private void CloneDimCode(ILGenerator generator, FieldInformation fld, LocalBuilder dimCounter, LocalBuilder savedOffset) {
			generator.Emit(OpCodes.Ldloc_0);
			generator.Emit(OpCodes.Ldfld, fld.builder);
			generator.Emit(OpCodes.Ldloc_S, dimCounter);
			generator.Emit(OpCodes.Ldarg_0);
			generator.Emit(OpCodes.Ldfld, fld.builder);
			generator.Emit(OpCodes.Ldloc_S, dimCounter);
			fld.GetElement(generator);
			if (fld.type == 22) {
				generator.Emit(OpCodes.Callvirt, CloneGroupMethod);
			} else {
				generator.Emit(OpCodes.Callvirt, CloneStringMethod);
			}
			generator.Emit(OpCodes.Castclass, fld.netType);
			generator.Emit(OpCodes.Stelem_Ref);
		}

		/// <summary>
		/// Uses call, not callvirt, for the base __CLA____Clone so the CGroup implementation runs
		/// rather than this override. The result is cast to the built type and held in local 0.
		/// </summary>
		private void AddClone() {
			MethodBuilder meth = builder.DefineMethod("__CLA____Clone",
				MethodAttributes.FamANDAssem|MethodAttributes.Family|MethodAttributes.Virtual|MethodAttributes.HideBySig,
				typeof(CGroup), Type.EmptyTypes);
			cloneMethod = meth;
			ILGenerator generator = meth.GetILGenerator();
			generator.DeclareLocal(builder);
			LocalBuilder dimCounter = GetDimCounter(generator);
			LocalBuilder savedOffset = generator.DeclareLocal(typeof(int));

			generator.Emit(OpCodes.Ldarg_0);
			generator.Emit(OpCodes.Call, CloneGroupMethod);
			generator.Emit(OpCodes.Castclass, builder);
			generator.Emit(OpCodes.Stloc_0);

			foreach(FieldInformation fld in fields) {
					// Only arrays and string or group references need new objects. Other fields
					// stay as the base clone left them.
					if (fld.dims > 0 || fld.IsStringOrGroup) {
						generator.Emit(OpCodes.Ldloc_0);
						generator.Emit(OpCodes.Ldarg_0);
						generator.Emit(OpCodes.Ldfld, fld.builder);
						if (fld.dims > 0) {
							// Array.Clone is shallow, so arrays of strings or groups also get the
							// per-element loop below.
							generator.Emit(OpCodes.Callvirt, CloneArrayMethod);
						} else if (fld.type == 22) {
							generator.Emit(OpCodes.Callvirt, CloneGroupMethod);
						} else {
							generator.Emit(OpCodes.Callvirt, CloneStringMethod);
						}
						generator.Emit(OpCodes.Castclass,fld.netType);
						generator.Emit(OpCodes.Stfld, fld.builder);

						if (fld.dims > 0 && fld.IsStringOrGroup) {
							DoDimLoop(generator, fld, dimCounter, savedOffset, new DimCode(this.CloneDimCode));
						}
					}
			}
			generator.Emit(OpCodes.Ldloc_0);
			generator.Emit(OpCodes.Ret);
		}

		/// <summary>
		/// Argument 2 is the running buffer offset. A non-zero fld.offset saves it and steps back
		/// by that amount, then restores it, so an overlaid field uses no space. Example: offset 20
		/// with fld.offset -8 works at 12 and ends at 20. Otherwise non-group fields advance by
		/// size (20 + 4 = 24), and groups take the end offset their call returns.
		/// </summary>
		private void DoStoreOrRetrieveFld(ILGenerator generator, FieldInformation fld, LocalBuilder savedOffset) {
			if (fld.offset != 0) {
				generator.Emit(OpCodes.Ldarg_2);
				generator.Emit(OpCodes.Stloc_S, savedOffset);
				generator.Emit(OpCodes.Ldarg_2);
				EmitLdcI4(generator,Math.Abs(fld.offset));
				generator.Emit(OpCodes.Sub);
				generator.Emit(OpCodes.Starg_S, 2);
			}

			// For groups, the buffer goes after the group instance already on the stack. For other
			// fields, the caller pushed the buffer first.
			if (fld.type == 22) {
				generator.Emit(OpCodes.Ldarg_1);
			}
			generator.Emit(OpCodes.Ldarg_2);
			if (doingRetrieve) {
				generator.Emit(OpCodes.Callvirt, fld.GetValue);
			} else {
				generator.Emit(OpCodes.Callvirt, fld.SetValue);
			}

			if (fld.type != 22) {
				if (fld.offset != 0) {
					generator.Emit(OpCodes.Ldloc_S, savedOffset);
				} else {
					generator.Emit(OpCodes.Ldarg_2);
					EmitLdcI4(generator, fld.size);
					generator.Emit(OpCodes.Add);
				}
			} else if (fld.offset != 0) {
				// Stores the nested end offset, then overwrites it with the saved one, so an
				// overlaid group does not move the offset.
				generator.Emit(OpCodes.Starg_S, 2);
				generator.Emit(OpCodes.Ldloc_S, savedOffset);
			}
			generator.Emit(OpCodes.Starg_S, 2);
		}

		/// <summary>
		/// Retrieve needs a writable target: the element address for values, or the reference for
		/// strings and groups. Store reads the element through GetElement.
		/// </summary>
		private void StoreOrRetrieveDimCode(ILGenerator generator, FieldInformation fld, LocalBuilder dimCounter, LocalBuilder savedOffset) {
			if (fld.type != 22) {
				generator.Emit(OpCodes.Ldarg_1);
			}
			generator.Emit(OpCodes.Ldarg_0);
			generator.Emit(OpCodes.Ldfld, fld.builder);
			generator.Emit(OpCodes.Ldloc_S, dimCounter);
			if (doingRetrieve) {
				if (fld.IsStringOrGroup) {
					generator.Emit(OpCodes.Ldelem_Ref);
				} else {
					generator.Emit(OpCodes.Ldelema, fld.netType);
				}
			} else {
				fld.GetElement(generator);
			}
			DoStoreOrRetrieveFld(generator, fld, savedOffset);
		}

		private MethodBuilder storeWithIntMethod = null;
		private MethodBuilder retrieveWithIntMethod = null;
		/// <summary>
		/// Emits __CLA____Retrieve or __CLA____Store(CGroupBuffer __buf, int offset), which returns
		/// the offset after the last field. It also emits a three-underscore wrapper that starts at
		/// offset 0 and discards that result.
		/// </summary>
		private void AddStoreOrRetrieve() {
			MethodBuilder method;
			MethodBuilder another;
			ILGenerator another_il;
			Type[] args = new Type[]{typeof(CGroupBuffer),typeof(int)};
			if (doingRetrieve) {
				method = builder.DefineMethod("__CLA____Retrieve", MethodAttributes.FamANDAssem|MethodAttributes.Family|MethodAttributes.HideBySig,typeof(int),args);
				retrieveWithIntMethod = method;
			} else {
				method = builder.DefineMethod("__CLA____Store", MethodAttributes.FamANDAssem|MethodAttributes.Family|MethodAttributes.HideBySig,typeof(int),args);
				storeWithIntMethod = method;
			}
			method.DefineParameter(1,ParameterAttributes.None,"__buf");
			method.DefineParameter(2,ParameterAttributes.None,"offset");
			ILGenerator generator = method.GetILGenerator();

            
			LocalBuilder dimCounter = GetDimCounter(generator);
			LocalBuilder savedOffset = generator.DeclareLocal(typeof(int));

			foreach(FieldInformation fld in fields) {
				if (fld.dims > 0) {
					DoDimLoop(generator, fld, dimCounter, savedOffset, new DimCode(this.StoreOrRetrieveDimCode));
				} else {
					if (fld.type != 22) {
						generator.Emit(OpCodes.Ldarg_1);
					}
					generator.Emit(OpCodes.Ldarg_0);
					// When retrieving, value fields are loaded by address so they can be written
					// in place.
					if (!fld.IsStringOrGroup && doingRetrieve) {
						generator.Emit(OpCodes.Ldflda, fld.builder);
					} else {
						generator.Emit(OpCodes.Ldfld, fld.builder);
					}
					DoStoreOrRetrieveFld(generator, fld, savedOffset);
				}
			}

			// Raised once after all fields have been retrieved, not once per field.
			if (doingRetrieve) {
                generator.Emit(OpCodes.Ldarg_0);
                generator.Emit(OpCodes.Call, typeof(CGroup).GetMethod("OnPropertyChanged", Type.EmptyTypes));
			}

			generator.Emit(OpCodes.Ldarg_2);
			generator.Emit(OpCodes.Ret);
			//add the other function a method w/o integer.
			Type[] otherargs = new Type[]{typeof(CGroupBuffer)};
			if (doingRetrieve) {
				another = builder.DefineMethod("__CLA___Retrieve", MethodAttributes.FamANDAssem|MethodAttributes.Family|MethodAttributes.Virtual,typeof(void),otherargs);
			} else {
				another = builder.DefineMethod("__CLA___Store", MethodAttributes.FamANDAssem|MethodAttributes.Family|MethodAttributes.Virtual,typeof(void),otherargs);
			}
			another_il=another.GetILGenerator();
			another_il.Emit(OpCodes.Ldarg_0);
			another_il.Emit(OpCodes.Ldarg_1);
			another_il.Emit(OpCodes.Ldc_I4_0);
			another_il.Emit(OpCodes.Call, method);
			another_il.Emit(OpCodes.Pop);
			another_il.Emit(OpCodes.Ret);
		}

		/// <summary>
		/// Sets the direction flag first because the emit helpers read it.
		/// </summary>
		private void AddRetrieve() {
			doingRetrieve = true;
			AddStoreOrRetrieve();
		}

		private void AddStore() {
			doingRetrieve = false;
			AddStoreOrRetrieve();
		}

		/// <summary>
		/// Returns the build-time size as a constant.
		/// </summary>
		private void AddGetSize() {
			MethodBuilder method = builder.DefineMethod("__CLA___GetSize",
				MethodAttributes.FamANDAssem|MethodAttributes.Family|MethodAttributes.Virtual|MethodAttributes.HideBySig,
				typeof(int),Type.EmptyTypes);
			ILGenerator generator = method.GetILGenerator();
			EmitLdcI4(generator, size);
			generator.Emit(OpCodes.Ret);
		}

		/// <summary>
		/// Retrieve is emitted before Store, and the flag is set just before each one.
		/// </summary>
		private void AddMethods(string prefix) {
			AddConstructors(prefix);
			AddCopyFrom();
			AddICopyFrom();
			AddClone();
			doingRetrieve = true;
			AddStoreOrRetrieve();
			doingRetrieve = false;
			AddStoreOrRetrieve();
			AddGetSize();
		}

		/// <summary>
		/// Uses the shortest int32 load: 0–8 have their own opcodes, -127..127 use a one-byte
		/// operand, and anything else, such as 200, takes four bytes.
		/// </summary>
		public static void EmitLdcI4(ILGenerator generator, int val) {
			switch(val) {
				case 0:
					generator.Emit(OpCodes.Ldc_I4_0);
					return;
				case 1:
					generator.Emit(OpCodes.Ldc_I4_1);
					return;
				case 2:
					generator.Emit(OpCodes.Ldc_I4_2);
					return;
				case 3:
					generator.Emit(OpCodes.Ldc_I4_3);
					return;
				case 4:
					generator.Emit(OpCodes.Ldc_I4_4);
					return;
				case 5:
					generator.Emit(OpCodes.Ldc_I4_5);
					return;
				case 6:
					generator.Emit(OpCodes.Ldc_I4_6);
					return;
				case 7:
					generator.Emit(OpCodes.Ldc_I4_7);
					return;
				case 8:
					generator.Emit(OpCodes.Ldc_I4_8);
					return;
				default:
					if (val < 128 && val >= -127) {
						// The byte cast keeps negatives as two's complement, so -5 is written as
						// 251 and read back as -5.
						generator.Emit(OpCodes.Ldc_I4_S, (byte)val);
					} else {
						generator.Emit(OpCodes.Ldc_I4, val);
					}
					return;
			}
		}

		public static TypeBuilder DefineGroup(String name, TypeBuilder builder) {
			// The new nested public type derives from CGroup, implements IClaClass and carries the
			// NotTypeOnlyBuilder attribute.
			TypeBuilder generate = builder.DefineNestedType(name, TypeAttributes.NestedPublic, typeof(CGroup), new Type[] {typeof(IClaClass)});
			generate.SetCustomAttribute(ClarionStructureMaker.NotTypeOnlyBuilder);

			return generate;
		}

		/// <summary>
		/// The index is the field type code. A null entry means that code has no plain CLR type
		/// here.
		/// </summary>
		private static Type[] typeType = new Type[] {
			null,
			typeof(byte),
			typeof(short),
			typeof(ushort),
			typeof(ClaDate),
			typeof(ClaTime),
			typeof(int),
			typeof(uint),
			typeof(float),
			typeof(double),
			typeof(ClaDecimal),
			typeof(ClaDecimal),
			null,
			typeof(double),
			typeof(double),
			null,
			null,
			null,
			typeof(ClaString),
			typeof(ClaString),
			typeof(ClaString)
		};

		public DynGroupMaker(TypeBuilder builder, IDynFileInput fileDef) {
			this.builder = builder;
			this.fileDef = fileDef;
			this.externalNames = new Hashtable();
		}

		/// <summary>
		/// These stay null until AddMethods has run on this maker.
		/// </summary>
		public MethodBuilder RetrieveMethod { get { return retrieveWithIntMethod;}}
		public MethodBuilder StoreMethod { get { return storeWithIntMethod;}}
		public MethodBuilder CloneMethod { get { return cloneMethod;}}

		public ConstructorBuilder StringConstructor { get { return stringConstructor; }}
		public ConstructorBuilder DefaultConstructor { get { return defaultConstructor; }}

		/// <summary>
		/// Creates this type first, since Reflection.Emit needs an enclosing type created before
		/// its nested types. It then recurses depth-first into group fields (code 22) only.
		/// </summary>
		public Type CompleteGroups() {
			Type got = builder.CreateType();

			foreach(FieldInformation fld in fields) {
				if (fld.type == 22) {
					fld.groupMaker.CompleteGroups();
				}
			}
			return got;
		}

		private MethodBuilder cloneMethod = null;
	}
}
