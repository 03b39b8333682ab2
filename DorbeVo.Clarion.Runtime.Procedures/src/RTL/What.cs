/*
 * Gives index-based reflective access to an object's fields, builds data-binding property lists,
 * and resets objects to a blank, lowest or highest value. CWhatSupport maps a 1-based field number
 * to a FieldInfo, searching base types first. Types implementing IClaClass are read through their
 * static field-name tables, optionally numbering nested value groups' fields inline, while other
 * types use their declared fields sorted by name. What, GetObjectValue, HowMany and Who build on
 * that lookup. CDataBindingSupport uses the same lookup without children to list group fields, and
 * CClearSupport walks fields recursively, choosing the fill value from the clear mode n.
 */
namespace Clarion.RTL
{
using System;
using System.Reflection;
using System.Collections;

//================================
public class CWhatSupport
{
  /// <summary>
  /// Full interface name passed to Type.GetInterface in GetFieldClarion to tell generated base
  /// types from others.
  /// </summary>
  private const string m_ClarionClass = "Clarion.IClaClass";

  /// <summary>
  /// Name of the public static string array on each generated type that lists its field names in
  /// numbering order.
  /// </summary>
  public const string m_fldNamesName = "__CLA____FldNames";
  /// <summary>
  /// Name of the public static Hashtable mapping a position in that array to an external name; the
  /// table itself may be null.
  /// </summary>
  public const string m_fldExtNamesName = "__CLA____FldExtNames";

  //------------
  public static Clarion.RefWraps.IClaReference What(object obj, int fldIdx)
  {
    object fldObj;
    string extName;
    FieldInfo fi = GetField(obj, fldIdx, out fldObj, out extName);
    return GenRef(fldObj, fi, 0);
  }

  /// <summary>
  /// arrIdx is 1-based and flattened over all dimensions, with the last dimension varying fastest;
  /// 0 means the whole field.
  /// </summary>
  public static Clarion.RefWraps.IClaReference What(object obj, int fldIdx, long arrIdx)
  {
    object fldObj;
    string extName;
    FieldInfo fi = GetField(obj, fldIdx, out fldObj, out extName);
    return GenRef(fldObj, fi, arrIdx);
  }

  /// <summary>
  /// Reads the field's current value by reflection instead of wrapping it; arrIdx follows the same
  /// flattened 1-based scheme as What.
  /// </summary>
  public static object GetObjectValue(object obj, int fldIdx)
  {
    object fldObj;
    string extName;
    FieldInfo fi = GetField(obj, fldIdx, out fldObj, out extName);
    return GenVal(fldObj, fi, 0);
  }

  public static object GetObjectValue(object obj, int fldIdx, long arrIdx)
  {
    object fldObj;
    string extName;
    FieldInfo fi = GetField(obj, fldIdx, out fldObj, out extName);
    return GenVal(fldObj, fi, arrIdx);
  }

  /// <summary>
  /// Returns the total element count across all dimensions of an array field; a field that is not
  /// an array, holds null or does not exist gives 0.
  /// </summary>
  public static long HowMany(object targetObj, int fldIdx)
  {
    object fld = GetObjectValue(targetObj, fldIdx);
    if (!(fld is Array)) {
      return 0;
    }
    Array fldarr = (Array)fld;

    return fldarr.LongLength;
  }

  /// <summary>
  /// Returns "" when the number is past the last field. Otherwise it returns the external name when
  /// one is registered, or else the field name without the generated prefix, preceded by the
  /// holding group's prefix and a colon, and upper-cased. So __CLA_CVar_Name in a group with prefix
  /// CUS gives CUS:NAME.
  /// </summary>
  public static string Who(object obj, int fldIdx)
  {
    object fldObj;
    string extName;
    FieldInfo fi = GetField(obj, fldIdx, out fldObj, out extName);
    if (fi == null) {
      return "";
    }
    // An external name is returned exactly as registered, with no prefix and no upper-casing.
    if (extName != null) {
      return extName;
    }

    string res = fi.Name;
    res = CutOurPrefix(res);

    // fldObj is the object that actually holds the field, which for a nested group is the group
    // rather than the object asked about.
    if (fldObj is CGroup) {
      string prefName = ((CGroup)fldObj).__CLA___GetPre();
      if (prefName != null) {
        res = prefName + ":" + res;
      }
    }

    return res.ToUpper();
  }
  //------------

  public static string CutOurPrefix(string name)
  {
    // Removes every occurrence of the generated prefix anywhere in the name, unlike FixSys below,
    // which strips only a leading one.
    return name.Replace("__CLA_CVar_", "");
  }

  /// <summary>
  /// With idx 0, ClaString and CGroup fields marked VALUE are returned as the held objects
  /// themselves, which serve as references directly; any other field is wrapped in a
  /// CFieldReference over the object and FieldInfo.
  /// </summary>
  private static Clarion.RefWraps.IClaReference GenRef(object obj, FieldInfo fi, long idx)
  {
    if (fi == null) {
      return null;
    }

    System.Type tp = fi.FieldType;
    if (idx == 0)
    {
      if ((tp == typeof(Clarion.ClaString))
       && ((Clarion.FieldValueTypeAttribute.GetFieldValueType(fi) & Clarion.EFieldValueType.VALUE) == Clarion.EFieldValueType.VALUE))
      {
        return (Clarion.ClaString)fi.GetValue(obj);
      }
      if (tp.IsSubclassOf(typeof(Clarion.CGroup))
       && ((Clarion.FieldValueTypeAttribute.GetFieldValueType(fi) & Clarion.EFieldValueType.VALUE) == Clarion.EFieldValueType.VALUE))
      {
        return (Clarion.CGroup)fi.GetValue(obj);
      }

      return new Clarion.RefWraps.CFieldReference(obj, fi);
    }

    if (!tp.IsArray) {
      throw new System.ArgumentException("Field isn't array");
    }
    // Converts the 1-based element number to 0-based before decomposing it.
    idx--;

    System.Type elTp = tp.GetElementType();

    // Arrays of any other element type are wrapped with the 0-based flat index; only ClaString
    // elements are located here and returned directly.
    if (elTp != typeof(Clarion.ClaString)) {
      return new Clarion.RefWraps.CFieldArrayReference(obj, fi, idx);
    }

    Array fldArr = (Array)fi.GetValue(obj);

    int rank = fldArr.Rank;
    long[] indices = new long[rank];

    // Splits the flat index starting from the last dimension, taking each dimension's size as its
    // upper bound plus one. For a [3,4] array, arrIdx 7 becomes idx 6, then indices[1] = 6 % 4 = 2
    // and idx = 1, then indices[0] = 1 % 3 = 1 and idx = 0, giving element [1,2].
    for (int i = rank - 1; i >= 0; i--) {
      long dim = fldArr.GetUpperBound(i) + 1;

      indices[i] = idx % dim;
      idx = idx / dim;
    }

    // A remainder means the number was past the last element: arrIdx 13 on a [3,4] array leaves 1.
    if (idx != 0) {
      throw new System.ArgumentOutOfRangeException("The index out of bound");
    }

    Clarion.ClaString fld = (Clarion.ClaString)fldArr.GetValue(indices);
    return fld;
  }

  /// <summary>
  /// Uses the same index handling as GenRef but returns the element value for any element type,
  /// boxed for value types.
  /// </summary>
  private static object GenVal(object obj, FieldInfo fi, long idx)
  {
    if (fi == null) {
      return null;
    }

    System.Type tp = fi.FieldType;
    if (idx == 0) {
      return fi.GetValue(obj);
    }

    if (!tp.IsArray) {
      throw new System.ArgumentException("Field isn't array");
    }
    idx--;

    Array fldArr = (Array)fi.GetValue(obj);

    int rank = fldArr.Rank;
    long[] indices = new long[rank];

    for (int i = rank - 1; i >= 0; i--) {
      long dim = fldArr.GetUpperBound(i) + 1;

      indices[i] = idx % dim;
      idx = idx / dim;
    }

    if (idx != 0) {
      throw new System.ArgumentOutOfRangeException("The index out of bound");
    }

    return fldArr.GetValue(indices);
  }

  //---------------

  public static FieldInfo GetField(object obj, int fldIdx, out object fldObj, out string extName)
  {
    FieldInfo fi;
    int idx = fldIdx - 1;

    fi = GetFieldInfo(obj, ref idx, out fldObj, out extName);
    return fi;
  }

  //---------------
  private static FieldInfo GetFieldInfo(object obj, ref int idx, out object fldObj, out string extName)
  {
    // Generated classes are numbered by their name tables; other objects fall back to plain
    // reflection over declared fields, with obj as the holder.
    if (obj is Clarion.IClaClass) {
      return GetFieldClarion(obj, ref idx, out fldObj, out extName);
    }
    System.Type tp = obj.GetType();
    fldObj = obj;
    extName = null;

    return GetFieldInfo(tp, ref idx);
  }

  /// <summary>
  /// Numbers fields base-first: recursion reaches the topmost type below Object, and each level
  /// that does not contain the index subtracts its field count before the derived type is searched.
  /// With 2 fields in the base and 3 in the derived type, idx 3 becomes 1 and picks the derived
  /// type's second field in name order.
  /// </summary>
  private static FieldInfo GetFieldInfo(System.Type tp, ref int idx)
  {
    if ((tp == null) || (tp == typeof(System.Object))) {
      return null;
    }
    System.Type bt = tp.BaseType;
    FieldInfo fi = GetFieldInfo(bt, ref idx);
    if (fi == null) {
      fi = GetFieldDirect(tp, ref idx);
    }
    return fi;
  }

  //---------------
  private class FieldComparer : IComparer
  {
    /// <summary>
    /// Orders fields with culture-sensitive String.Compare on the name, so numbering of
    /// non-generated types does not depend on the order reflection returns fields.
    /// </summary>
    public int Compare(object obj1, object obj2)
    {
      return String.Compare(((FieldInfo)obj1).Name, ((FieldInfo)obj2).Name);
    }
  }

  /// <summary>
  /// Counts static and non-public fields declared on this type only. When idx lies beyond them, it
  /// is reduced by their count and null is returned so the caller continues with the next derived
  /// type.
  /// </summary>
  private static FieldInfo GetFieldDirect(System.Type tp, ref int idx)
  {
    FieldInfo[] flds = tp.GetFields(BindingFlags.DeclaredOnly
                                  | BindingFlags.Public | BindingFlags.NonPublic
                                  | BindingFlags.Instance | BindingFlags.Static);
    Array.Sort(flds, new FieldComparer());
    int len = flds.Length;

    if (len - 1 < idx) {
      idx -= len;
      return null;
    }
    return flds[idx];
  }

  private static FieldInfo GetFieldClarion(object targetObj, ref int idx, out object fldObj, out string extName)
  {
    System.Type tp = targetObj.GetType();
    return GetFieldClarion(targetObj, tp, ref idx, out fldObj, out extName, true);
  }

  /// <summary>
  /// Base types are searched first, stopping at Object or CGroup. A generated base is read through
  /// its tables and any other base through plain reflection, each reducing idx by its count, before
  /// this type's own table is tried. A null type ends the search with nothing found.
  /// </summary>
  public static FieldInfo GetFieldClarion(object targetObj, System.Type tp, ref int idx, out object fldObj, out string extName, bool bWithChilds)
  {
    if (tp == null) {
      extName = null;
      fldObj = null;
      return null;
    }
    System.Type bt = tp.BaseType;
    if ((bt != null)
     && (bt != typeof(System.Object))
     && (bt != typeof(Clarion.CGroup))
       ) {
      FieldInfo fi;
      if (bt.GetInterface(m_ClarionClass) != null) {
        fi = GetFieldClarion(targetObj, bt, ref idx, out fldObj, out extName, bWithChilds);
      } else {
        fi = GetFieldInfo(bt, ref idx);
        fldObj = targetObj;
        extName = null;
      }
      if (fi != null) {
        return fi;
      }
    }

    return GetFieldDirectClarion(targetObj, tp, ref idx, out fldObj, out extName, bWithChilds);
  }

  public static FieldInfo GetFieldDirectClarion(object targetObj, System.Type tp, ref int idx, out object fldObj, out string extName, bool bWithChilds)
  {
    // tp must declare the public static name table; each entry is then resolved as a field
    // declared on tp itself.
    string[] flds = (string[])tp.GetField(m_fldNamesName).GetValue(null);
    int len = flds.Length;
    // Direct mode: without children each table entry counts as one number. idx 0 also lands here,
    // because the first entry is the answer in either mode.
    if ((idx == 0) || !bWithChilds) {
      if (idx < len) {
        FieldInfo fld = tp.GetField(flds[idx], BindingFlags.DeclaredOnly
                                             | BindingFlags.Public | BindingFlags.NonPublic
                                             | BindingFlags.Instance | BindingFlags.Static);
        Hashtable names = (Hashtable)tp.GetField(m_fldExtNamesName).GetValue(null);
        extName = null;
        if (names != null)
          extName = (string)names[idx];
        fldObj = targetObj;
        idx = 0;
        return fld;
      } else {
        // Not in this type: reducing idx by the table length makes the next type's numbering start
        // at 0.
        idx -= len;
        extName = null;
        fldObj = null;
        return null;
      }
    } else {
      // Child mode: each field takes one number, and a field holding a VALUE CGroup, or an array
      // of them, is followed at once by that group's fields, depth-first. For fields A, G (a group
      // with x and y) and B, numbers 0 to 4 map to A, G, x, y and B.
      for (int i = 0; i < len; i++) {
        FieldInfo fi = tp.GetField(flds[i], BindingFlags.DeclaredOnly
                                          | BindingFlags.Public | BindingFlags.NonPublic
                                          | BindingFlags.Instance | BindingFlags.Static);
        if (idx == 0) {
          Hashtable names = (Hashtable)tp.GetField(m_fldExtNamesName).GetValue(null);
          extName = null;
          if (names != null)
            extName = (string)names[i];
          fldObj = targetObj;
          return fi;
        }

        idx--;
        System.Type fldTp = fi.FieldType;
        System.Type testTp = null;
        if (fldTp.IsArray) {
          testTp = fldTp.GetElementType();
        } else {
          testTp = fldTp;
        }

        if (testTp.IsSubclassOf(typeof(Clarion.CGroup))
         && ((Clarion.FieldValueTypeAttribute.GetFieldValueType(fi) & Clarion.EFieldValueType.VALUE) == Clarion.EFieldValueType.VALUE)
           ) {
          object tgt = fi.GetValue(targetObj);

          if (tgt is Clarion.IClaClass) {
            // The recursion counts the group's fields from its own base types up and keeps
            // decrementing idx, so numbering continues after the group when no match is inside it;
            // a match reports the group as fldObj.
            FieldInfo ret = GetFieldClarion(tgt, ref idx, out fldObj, out extName);
            if (ret != null) {
              return ret;
            }
          }

          // For an array of groups only the element at index 0 in every dimension is numbered.
          if (fldTp.IsArray) {
            int iRank = fldTp.GetArrayRank();
            int[] indices = new int[iRank];

            tgt = ((Array)tgt).GetValue(indices);
            FieldInfo ret = GetFieldClarion(tgt, ref idx, out fldObj, out extName);
            if (ret != null) {
              return ret;
            }
          }
        }
      }
    }

    extName = null;
    fldObj = null;
    return null;
  }
}

//================================
public class CDataBindingSupport
{
  /// <summary>
  /// Groups are described from their generated field tables; any other type is described from its
  /// public properties.
  /// </summary>
  public static System.ComponentModel.PropertyDescriptorCollection GenPropertyList(System.Type tpObj)
  {
    if (tpObj.IsSubclassOf(typeof(Clarion.CGroup))) {
      return GenPropertyListGroup(tpObj);
    }
    return GenPropertyListClass(tpObj);
  }

  //--------------------------------
  private static string FixSys(string name) {
    int pos = name.IndexOf("__CLA_CVar_");
    if (pos == 0) {
      return name.Substring(11);
    }
    return name;
  }

  /// <summary>
  /// Asks for field 0, 1, 2 and so on, without children, until the lookup returns null; idx is
  /// reset each time because the lookup changes it. Public fields not hidden for binding become
  /// properties. A VALUE CGroup field is expanded into child descriptors built over a parent
  /// descriptor, which is not itself added.
  /// </summary>
  private static System.ComponentModel.PropertyDescriptorCollection GenPropertyListGroup(System.Type tpObj)
  {
    int idx = 0;
    object fldObj;
    string extName;
    System.ComponentModel.PropertyDescriptorCollection props = new System.ComponentModel.PropertyDescriptorCollection(new System.ComponentModel.PropertyDescriptor[] { });

    for (int i = 0; ; i++) {
      idx = i;
      FieldInfo FI = CWhatSupport.GetFieldClarion(null, tpObj, ref idx, out fldObj, out extName, false);
      if (FI == null) {
        break;
      }

      if (FI.IsPublic
       && !Clarion.HiddenForBindingAttribute.IsHidden(FI)) {

        if (FI.FieldType.IsSubclassOf(typeof(Clarion.CGroup))
         && ((Clarion.FieldValueTypeAttribute.GetFieldValueType(FI) & Clarion.EFieldValueType.VALUE) == Clarion.EFieldValueType.VALUE)) {
          // Nested group
          string name = FixSys(FI.Name);
          CFieldPropertyDescriptor parentDescriptor = new CFieldPropertyDescriptor(FI, name, name);
          System.ComponentModel.PropertyDescriptorCollection childProps = GenPropertyListGroup(FI.FieldType);
          foreach (System.ComponentModel.PropertyDescriptor pd in childProps) {
            props.Add(new CChildPropertyDescriptor(parentDescriptor, pd));
          }
        } else {
          // Flat fields use the name without the generated prefix and the display name taken from
          // the field's attribute.
          props.Add(new CFieldPropertyDescriptor(FI, CWhatSupport.CutOurPrefix(FI.Name), Clarion.DisplayNameAttribute.GetDisplayName(FI)));
        }
      }
    }
    return props;
  }

  /// <summary>
  /// Indexed properties and properties hidden for binding are skipped.
  /// </summary>
  private static System.ComponentModel.PropertyDescriptorCollection GenPropertyListClass(System.Type tpObj)
  {
    PropertyInfo[] props = tpObj.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
    System.ComponentModel.PropertyDescriptorCollection result = new System.ComponentModel.PropertyDescriptorCollection(new System.ComponentModel.PropertyDescriptor[] { });

    foreach (PropertyInfo PI in props) {
      if (PI.GetIndexParameters().Length != 0)
        continue;
      if (Clarion.HiddenForBindingAttribute.IsHidden(PI))
        continue;
      result.Add(new CPropPropertyDescriptor(PI, PI.Name, Clarion.DisplayNameAttribute.GetDisplayName(PI)));
    }
    return result;
  }
}

//================================
public class CClearSupport
{
  //---------------
  private static object GenInitValue(System.Type tp, int n)
  {
    if ((tp == typeof(Clarion.ClaString)) || (tp == typeof(char)))
    {
      switch (n) {
        case -1:
          return '\0';

        case 0:
          return ' ';

        case 1:
          return '\xffff';

        default:
          return ' ';
      }
    } else if (tp.IsValueType)
    {
      if (n == 0)
      {
        // ClaDecimal's blank value is built with the constructor arguments (-1, -1, 0) rather than
        // by creating an instance by name.
        if (tp == typeof(Clarion.ClaDecimal)) {
          return new Clarion.ClaDecimal(-1, -1, 0);
        }
        object ret;
        try {
          // Any failure gives null, and every caller leaves its target unchanged when the fill
          // value is null.
          ret = tp.Assembly.CreateInstance(tp.FullName);
        }
        catch (System.Exception) {
          ret = null;
        }
        return ret;
      } else
      {
        if (n == -1)
        {
          FieldInfo fi = tp.GetField("MinValue", BindingFlags.Public | BindingFlags.Static);
          if (fi != null) {
            return fi.GetValue(null);
          } else {
            return GenInitValue(tp, 0);
          }
        }
        FieldInfo fi2 = tp.GetField("MaxValue", BindingFlags.Public | BindingFlags.Static);
        if (fi2 != null) {
          return fi2.GetValue(null);
        } else {
          return GenInitValue(tp, 0);
        }
      }
    }

    return null;
  }

  //---------------
  public static void Clear(Clarion.ClaString str, int n)
  {
    // Refills the string to its current length with the fill character, so the length is kept; an
    // EMPTY or NULL string is assigned a zero-length string.
    int l = str.Length;

    if ((str.Kind == Clarion.ClaString.EStringKind.EMPTY)
     || (str.Kind == Clarion.ClaString.EStringKind.NULL)
       ) {
      l = 0;
    }
    string s = new string((char)GenInitValue(typeof(char), n), l);
    str.AssignString(s);
  }

  public static void Clear(Clarion.CQueue que, int n)
  {
    Clarion.CGroup rec = (Clarion.CGroup)que.__GetRecord();
    Clear((object)rec, n);
  }

  /// <summary>
  /// Clears the record's fields first, then calls the file's own Clear.
  /// </summary>
  public static void Clear(Clarion.CFile file, int n)
  {
    Clarion.CGroup rec = file.__CLA_GetRecord();
    Clear((object)rec, n);
    file.Clear();
  }

  /// <summary>
  /// Dispatches on the runtime type, in this order, so the queue, file, string, array and group
  /// handlers are tried before the generic class case. A boxed value type passed here is a copy, so
  /// it is left alone; value fields are cleared by ClearField instead.
  /// </summary>
  public static void Clear(object obj, int n)
  {
    if (obj == null) {
      return;
    }

    if (obj is System.ValueType) {
      return;
    }
    else if (obj is Clarion.CQueue) {
      Clear((Clarion.CQueue)obj, n);
    } else if (obj is Clarion.CFile) {
      Clear((Clarion.CFile)obj, n);
    } else if (obj is Clarion.ClaString) {
      Clear((Clarion.ClaString)obj, n);
    } else if (obj is System.Array) {
      Clear((System.Array)obj, n);
    } else if (obj is Clarion.CGroup) {
      Clarion.CGroup cg = (Clarion.CGroup)obj;

      //---------
      if (cg.__CLA____GetFile() != null) {
        ClearClass(obj, n);
        cg.__CLA____GetFile().ClearRec();
        return;
      }

      //---------
      ClearClass(obj, n);
    } else if (obj is Clarion.RefWraps.IClaReference) {
      Clear((Clarion.RefWraps.IClaReference)obj, n);
    } else if (obj is Clarion.ClaAny) {
      ((Clarion.ClaAny)obj).Reference = null;
    } else {
      ClearClass(obj, n);
    }
  }

  /// <summary>
  /// Clears every public and non-public instance field reachable through the runtime type, except
  /// fields declared directly on CGroup, CQueue or CFile, which keep their state.
  /// </summary>
  public static void ClearClass(object obj, int n)
  {
    System.Type tp = obj.GetType();
    FieldInfo[] fis = tp.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
    foreach (FieldInfo fi in fis) {
      System.Type declaringTp = fi.DeclaringType;
      if ((declaringTp == typeof(Clarion.CGroup))
       || (declaringTp == typeof(Clarion.CQueue))
       || (declaringTp == typeof(Clarion.CFile))
       ) {
        continue;
      }

      ClearField(obj, fi, n);
    }
  }

  private static void ClearField(object obj, FieldInfo fi, int n)
  {
    // Generated runtime fields keep their values across clears; a nested GROUP (__CLA_CVar_<label>)
    // is data and is cleared.
    if (fi.Name.StartsWith("__CLA_") && !fi.Name.StartsWith("__CLA_CVar_")) {
      return;
    }
    
    // Value-type fields are written back with the fill value. For a ClaDecimal, the current value
    // is read, Assign is applied to it, and the result is stored, rather than replacing the field
    // with the fill instance.
    System.Type tp = fi.FieldType;
    if (tp.IsValueType) {
      object val = GenInitValue(tp, n);
      if (val != null) {
        if (tp == typeof(Clarion.ClaDecimal)) {
          Clarion.ClaDecimal claDec = (Clarion.ClaDecimal)fi.GetValue(obj);
          claDec.Assign((Clarion.ClaDecimal)val);
          val = claDec;
        }
        fi.SetValue(obj, val);

        return;
      }
    } else {
      // Reference fields marked VALUE own their object, which is cleared in place by recursion;
      // any other reference field is set to null.
      Clarion.EFieldValueType fieldValueType = Clarion.FieldValueTypeAttribute.GetFieldValueType(fi);

      if ((fieldValueType & Clarion.EFieldValueType.VALUE) == Clarion.EFieldValueType.VALUE)
      {
        object fldObj = fi.GetValue(obj);
        Clear(fldObj, n);
        return;
      }

      fi.SetValue(obj, null);
    }
  }

  /// <summary>
  /// Writes through the reference whenever GenInitValue yields a value for its RefType; otherwise
  /// the target is unchanged.
  /// </summary>
  public static void Clear(Clarion.RefWraps.IClaReference iref, int n)
  {
    object val = GenInitValue(iref.RefType, n);
    if (val != null) {
      iref.Value = val;
    }
  }

  //---------------
  public static void Clear(System.Array arr, int n)
  {
    System.Type tp = arr.GetType();
    System.Type elTp = tp.GetElementType();

    if (elTp.IsValueType) {
      object val = GenInitValue(elTp, n);
      if (val != null) {
        long[] indices = new long[tp.GetArrayRank()];
        ClearValueTypeArray(arr, val, 0, indices);

        return;
      }
    } else {
      foreach (object el in arr) {
        Clear(el, n);
      }
    }
  }

  /// <summary>
  /// Recurses one level per dimension, setting indices along the way, and writes every element at
  /// the last dimension, starting each dimension at 0. A [2,3] array is visited as [0,0], [0,1],
  /// [0,2], [1,0] and so on.
  /// </summary>
  private static void ClearValueTypeArray(System.Array arr, object initVal, int lvl, long[] indices)
  {
    int iRank = arr.GetType().GetArrayRank();

    if (lvl == iRank - 1) {
      for (int i = 0; i <= arr.GetUpperBound(lvl); i++) {
        indices[lvl] = i;
        // For ClaDecimal fields we must not rewrite array, but assign value to its elements
        if (initVal is Clarion.ClaDecimal) {
          Clarion.ClaDecimal claDec = (Clarion.ClaDecimal)arr.GetValue(indices);
          claDec.Assign((Clarion.ClaDecimal)initVal);
          arr.SetValue(claDec, indices);
        } else {
          arr.SetValue(initVal, indices);
        }
      }
    } else {
      for (int i = 0; i <= arr.GetUpperBound(lvl); i++) {
        indices[lvl] = i;
        ClearValueTypeArray(arr, initVal, lvl + 1, indices);
      }
    }
    return;
  }

}

}
