/*
 * Maps between PowerScript symbols and the C# members of compiled PowerBuilder assemblies, reading
 * only reflection-only metadata from the assembly list shared with the debug engine.
 * SetApplicationType has to run first. It records the assembly path that the resolve handler uses
 * to locate dependent "Sybase." assemblies. It also fixes the application type that the global and
 * shared variable queries, IsGlobalVar and IsSharedVar compare against. Attributes are matched by
 * full type name through CustomAttributeData, because reflection-only types cannot be
 * instantiated. Variable listings build VariableInfo objects whose type description comes from
 * TypeToPS, and every accessor is reported as a "DeclaringTypeFullName.accessorMethodName" string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.IO;
using System.Runtime.InteropServices;
using Sybase.PowerBuilder.Debugger.NdbgEngine;

namespace Sybase.PowerBuilder.Debugger.SymbolMapping
{
    /*
     * This implementation of ISymbolConverter is to convert PowerScript
     * symbols to C# symbols. PowerScript symbols are PowerScript
     * object names (e.g. methods, events, object variables, global variables,
     * instance variables) and PowerScript data types. C# symbols
     * are associated property names, field names, type names, etc. The
     * conversion is based on the natural mapping between the PowerScript
     * symbols and C# symbols.
     *
     * This implementation could be used to convert Win Appl, Web Appl and
     * Web Service assemblies.
     */
    internal class SymbolConverter: ISymbolConverter
    {
        // static class info name strings
        private const string strPBSystemAttribute = "Sybase.PowerBuilder.PBSystemAttribute";
        /// <summary>
        /// Full attribute type names, compared with the declaring type of each CustomAttributeData
        /// constructor rather than by loading the attribute class.
        /// </summary>
        private const string strPBConstAttribute = "Sybase.PowerBuilder.PBConstantAttribute";
        private const string strPBGroupAttribute = "Sybase.PowerBuilder.PBGroupAttribute";
        private const string strPBArray = "Sybase.PowerBuilder.PBArray";
        private const string strPBVariableAttribute = "Sybase.PowerBuilder.PBVariableAttribute";
        /// <summary>
        /// Appended to the parent of the Windows system directory by the resolve handler when
        /// locating non-Sybase framework assemblies.
        /// </summary>
        private const string strMSSysPath = "\\Microsoft.NET\\Framework\\v2.0.50727\\";
        private const string strIPBPrimitive = "Sybase.PowerBuilder.IPBPrimitive";
        private const string strIPBEnum = "Sybase.PowerBuilder.IPBEnum";
        private const string strFuncAttribute = "Sybase.PowerBuilder.PBFunctionAttribute";
        private const string strPBFunction_Object = "Sybase.PowerBuilder.PBFunction_Object";
        /// <summary>
        /// The three classes searched in this order for static global functions when GetMethods
        /// gets no class.
        /// </summary>
        private const string strGlobalFunc = "Sybase.PowerBuilder.PBSystemFunctions";
        private const string strGlobalFuncWin = "Sybase.PowerBuilder.Win.PBSystemFunctions";
        private const string strGlobalFuncWeb = "Sybase.PowerBuilder.Web.PBSystemFunctions";
        /// <summary>
        /// Null until SetApplicationType succeeds; GetGlobalVars and GetSharedVars then return
        /// null, and the shared-variable branch of VariableNameToCS needs it set.
        /// </summary>
        private Type _applicationType;
        /// <summary>
        /// Directory part up to the last backslash is where the resolve handler looks for "Sybase."
        /// dependencies.
        /// </summary>
        private string _applicationAssemblyPath;
        // helper function to get the MS Framework root system directory
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        private static extern Int32 GetSystemDirectory(StringBuilder sysDirBuffer,
            int size);

        // global assembly list
        private IList<Assembly> _loadedAssemblies = Sybase.PowerBuilder.Debugger.NdbgEngine.DbgProcess.DebugeeAssemblies;

        /*
         * Register the resolve handler that loads the application's dependent
         * assemblies on demand.
         */
        public SymbolConverter()
        {
            // Each instance adds its own handler to the current AppDomain, and this class never
            // removes it, so it serves every reflection-only resolve in the domain.
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += AppDomainReflectionOnlyAssemblyResolve;
        }

        #region ISymbolConverter methods
        /*
         * Set application type based on the given assembly path and custom
         * application class name.
         */
        public bool SetApplicationType(string asmPath, string csCustomerAppName)
        {
            // Stored before any lookup so that the resolve handler can already find dependencies
            // triggered by the type checks below, even if the call then returns false.
            _applicationAssemblyPath = asmPath;
            // load application name
            Type cls = ReflectionOnlyGetType(csCustomerAppName);
            // On any failed check the previous application type is kept unchanged.
            if (cls == null) return false;
            Type applicationBaseType = ReflectionOnlyGetType("Sybase.PowerBuilder.PBApplication");
            if (applicationBaseType == null) return false;
            // IsSubclassOf is strict, so PBApplication itself is rejected; only a class derived
            // from it is accepted.
            if (!cls.IsSubclassOf(applicationBaseType)) return false;
            _applicationType = cls;
            return true;
        }

        public Type GetApplication()
        {
            return _applicationType;
        }

        public Type GetType(string csType)
        {
            // Case-sensitive lookup with the '.'-to-'+' nested-type retry of
            // ReflectionOnlyGetType.
            return ReflectionOnlyGetType(csType);
        }

        /*
         * Get class's instance member variables of the desired type.
         */
        public VariableInfo[] GetInstanceFields(Type T)
        {
            // Collects properties first and fields afterwards, so that AddPBField2List can drop a
            // field whose name matches an earlier entry case-insensitively; a property "Title"
            // hides a field "title".
            List<VariableInfo> vlist = new List<VariableInfo>();
            Type typPBArray = ReflectionOnlyGetType(strPBArray);
            // Includes inherited public properties, each reported with the class that declares it.
            PropertyInfo[] pinfos = T.GetProperties(BindingFlags.Instance | BindingFlags.Public);
            bool toAdd;
            Type ptyp;
            PropertyInfo p;
            foreach (PropertyInfo pi in pinfos)
            {
                toAdd = false;
                // A property declared on a system class counts only if the property itself carries
                // the system attribute.
                if (ReflectionOnlyHasAttribute(pi.DeclaringType, strPBSystemAttribute))
                    if (ReflectionOnlyHasAttribute(pi, strPBSystemAttribute))
                        toAdd = true;
                // Otherwise walk up from the declaring class while classes are system classes,
                // looking for the same property name declared there with the attribute; a
                // non-system declaring class ends the walk at once.
                if (!toAdd)
                {
                    // look down the class hierachy.
                    ptyp = pi.DeclaringType;
                    // Any exception during the walk is swallowed, and the property is then
                    // included only if an earlier step already set toAdd.
                    try
                    {
                        while (ptyp != null && ReflectionOnlyHasAttribute(ptyp, strPBSystemAttribute))
                        {
                            p = ptyp.GetProperty(pi.Name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public);
                            if (p != null && ReflectionOnlyHasAttribute(p, strPBSystemAttribute))
                            {
                                toAdd = true;
                                break;
                            }
                            ptyp = ptyp.BaseType;
                        }
                    } catch { }
                }
                // Global and shared variables of the application class are reported by
                // GetGlobalVars and GetSharedVars instead.
                if (toAdd && !IsGlobalVar(pi) && !IsSharedVar(pi))
                {
                    vlist.Add(CreatePropertyInfo(pi, VariableScope.VAR_SCOPE_FIELD));
                }
            }
            FieldInfo[] fis;
            Type typ = T;
            // Public static fields, constants included, are gathered from T and each base class up
            // to, but not including, the first system class.
            while (typ != null && !ReflectionOnlyHasAttribute(typ, strPBSystemAttribute))
            {
                fis = typ.GetFields(BindingFlags.Static | BindingFlags.Public);
                AddPBField2List(vlist, typPBArray, fis);
                typ = typ.BaseType;
            }
            // Instance fields follow, public then non-public; without DeclaredOnly these include
            // inherited non-private ones.
            fis = T.GetFields(BindingFlags.Instance | BindingFlags.Public);
            AddPBField2List(vlist, typPBArray, fis);
            fis = T.GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
            AddPBField2List(vlist, typPBArray, fis);

            return vlist.ToArray();
        }

        /// <summary>
        /// Appends PowerScript-visible fields, skipping names already present, so the caller's
        /// insertion order decides which member wins.
        /// </summary>
        private void AddPBField2List(List<VariableInfo> VarList, Type typPBArray, FieldInfo[] fis)
        {
            bool found;
            foreach (FieldInfo fi in fis)
            {
                // Fields declared on a system class need their own system attribute to be listed.
                if (ReflectionOnlyHasAttribute(fi.DeclaringType, strPBSystemAttribute))
                    if (!ReflectionOnlyHasAttribute(fi, strPBSystemAttribute))
                        continue;
                if (IsGlobalVar(fi) || IsSharedVar(fi))
                    continue;
                found = false;
                // Linear, case-insensitive scan over everything added so far, matching the
                // lowercase psName against the raw field name.
                foreach (VariableInfo vi in VarList)
                    if (string.Compare(vi.psName, fi.Name, true) == 0)
                    {
                        found = true;
                        break;
                    }
                if (!found)
                {
                    // Subclasses of PBArray become ARRAY entries; all other fields become NORMAL
                    // entries.
                    if (fi.FieldType.IsSubclassOf(typPBArray))
                    {
                        VarList.Add(CreateArrayInfo(fi, VariableScope.VAR_SCOPE_FIELD));
                    }
                    else
                    {
                        VarList.Add(CreateFieldInfo(fi, VariableScope.VAR_SCOPE_FIELD));
                    }
                }
            }
        }

        /*
         * Get class's class member variables of the desired type.
         * Since we don't have real global variables in the PowerButIdler,
         * the gloal variables are what we generate in the CS in the
         * PowerBuilder.Application class.
         */
        public VariableInfo[] GetGlobalVars()
        {
            // Null, not an empty array, when no application type has been set.
            Type T = GetApplication();
            if (T == null) return null;
            List<VariableInfo> vlist = new List<VariableInfo>();
            Type typPBArray = ReflectionOnlyGetType(strPBArray);

            // Only fields declared directly on the application class, static or instance, of any
            // visibility.
            FieldInfo[] fis = T.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            foreach (FieldInfo fi in fis)
            {
                if (IsGlobalVar(fi))
                {
                    if (fi.FieldType.IsSubclassOf(typPBArray))
                    {
                        vlist.Add(CreateArrayInfo(fi, VariableScope.VAR_SCOPE_GLOBAL));
                    }
                    else
                    {
                        vlist.Add(CreateFieldInfo(fi, VariableScope.VAR_SCOPE_GLOBAL));
                    }
                }
            }
            // Properties declared on the application class whose variable attribute or naming rule
            // marks them global.
            PropertyInfo[] pinfos = T.GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            foreach (PropertyInfo pi in pinfos)
            {
                if (IsGlobalVar(pi))
                {
                    vlist.Add(CreatePropertyInfo(pi, VariableScope.VAR_SCOPE_GLOBAL));
                }
            }
            return vlist.ToArray();
        }

        /*
         * Get class's class member variables of the desired type.
         */
        public VariableInfo[] GetSharedVars()
        {
            // Null, not an empty array, when no application type has been set.
            Type T = GetApplication();
            if (T == null) return null;
            List<VariableInfo> vlist = new List<VariableInfo>();
            Type typPBArray = ReflectionOnlyGetType(strPBArray);

            // Only instance fields declared on the application class are examined, of any
            // visibility.
            FieldInfo[] fis = T.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            foreach (FieldInfo fi in fis)
            {
                if (IsSharedVar(fi))
                {
                    if (fi.FieldType.IsSubclassOf(typPBArray))
                    {
                        vlist.Add(CreateArrayInfo(fi, VariableScope.VAR_SCOPE_SHARED));
                    }
                    else
                    {
                        vlist.Add(CreateFieldInfo(fi, VariableScope.VAR_SCOPE_SHARED));
                    }
                }
            }
            PropertyInfo[] pinfos = T.GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            foreach (PropertyInfo pi in pinfos)
            {
                if (IsSharedVar(pi))
                {
                    vlist.Add(CreatePropertyInfo(pi, VariableScope.VAR_SCOPE_SHARED));
                }
            }

            return vlist.ToArray();
        }
        /*
         * convert a variable name to its powerscript name.
         */
        public string VariableNameToPS(Type T, string csName, VariableScope scope)
        {
            // Shared names carry the owning PowerScript type as a prefix; global and field names
            // only differ in case.
            switch (scope)
            {
                case VariableScope.VAR_SCOPE_SHARED:
                    // A name in square brackets is returned unchanged as an already-PowerScript
                    // name.
                    if (csName[0] == '[' && csName[csName.Length - 1] == ']')
                        return csName; // already by name
                    // GetPSTypeName lowercases, and the prefix comparison below is case-sensitive,
                    // so the C# prefix must be lowercase as well.
                    string typname = GetPSTypeName(T);
                    // Example: type name "w_main" and csName "w_main_count": 7 is less than 12,
                    // the prefix "w_main_" matches and "count" is returned; "w_main_" alone gives
                    // null.
                    if (typname.Length + 1 >= csName.Length)
                        return null;
                    if (csName.Substring(0, typname.Length + 1) != (typname + '_'))
                        return null;
                    return csName.Substring(typname.Length + 1);
                default: // global and field
                    // For example, "Title" becomes "title".
                    return csName.ToLower();
            }
        }
        /*
         * convert a variable name to its c# name.
         */
        public string VariableNameToCS(Type T, string psName, VariableScope scope)
        {
            switch (scope)
            {
                case VariableScope.VAR_SCOPE_SHARED:
                    // Rebuilds "<pstype>_<name>", the reverse of the shared case above.
                    string typname = GetPSTypeName(T);
                    string csName = typname + '_' + psName;
                    Type pT = GetApplication();
                    // GetField without binding flags sees only public fields of the application
                    // class; the name is returned only if such a field exists.
                    if (pT.GetField(csName) != null)
                        return csName;
                    else
                        return null;
                case VariableScope.VAR_SCOPE_FIELD:
                    // Searches T's instance variable listing for a case-insensitive psName match.
                    return FindFieldName(T, psName);
                default: // global vars
                    // Global names pass through unchanged.
                    return psName;
            }
        }

        /*
         * convert a C# type into a PowerScript type. We encapsulate all type related
         * properties/methods into a PSTypeInfo class. 
         */
        public PSTypeInfo TypeToPS(Type T)
        {
            // Three cases: PBArray subclasses; system or primitive types; and other types, which
            // must implement IPBEnum or have a "c__" structure name. Anything else gives null.
            PSTypeInfo tinfo;
            if (T.IsSubclassOf(ReflectionOnlyGetType(strPBArray)))
            {
                // An array description has no type or type name, only the names of its dimension
                // accessors.
                tinfo = new PSTypeInfo(null);
                tinfo.isPSArray = true;
                Dictionary<string, string> getterNames = new Dictionary<string, string>();
                PropertyInfo prop = T.GetProperty("Rank", BindingFlags.Instance | BindingFlags.Public);
                if (prop != null) // has the method
                    getterNames["Rank"] = prop.DeclaringType.FullName + "." + prop.GetGetMethod().Name;
                MethodInfo mi = T.GetMethod("GetSize", BindingFlags.Instance | BindingFlags.Public);
                if (mi != null)
                    getterNames["GetSize"] = mi.DeclaringType.FullName + "." + mi.Name;
                mi = T.GetMethod("GetLowerBound", BindingFlags.Instance | BindingFlags.Public);
                if (mi != null)
                    getterNames["GetLowerBound"] = mi.DeclaringType.FullName + "." + mi.Name;
                mi = T.GetMethod("GetUpperBound", BindingFlags.Instance | BindingFlags.Public);
                if (mi != null)
                    getterNames["GetUpperBound"] = mi.DeclaringType.FullName + "." + mi.Name;
                if (getterNames.ContainsKey("Rank"))
                    tinfo.rankGetter = getterNames["Rank"];
                if (getterNames.ContainsKey("GetSize"))
                    tinfo.sizeGetter = getterNames["GetSize"];
                if (getterNames.ContainsKey("GetLowerBound"))
                    tinfo.lowerBoundGetter = getterNames["GetLowerBound"];
                if (getterNames.ContainsKey("GetUpperBound"))
                    tinfo.upperBoundGetter = getterNames["GetUpperBound"];
                // Returns early, so array descriptions never get null accessors.
                return tinfo;
            }
            else if (ReflectionOnlyHasAttribute(T, strPBSystemAttribute) || T.GetInterface(strIPBPrimitive) != null)
            {
                tinfo = new PSTypeInfo(T);
                tinfo.typeName = GetPSTypeName(T);
                // The value accessors are resolved only for primitives and enumerations; plain
                // system classes get just the type name.
                tinfo.isPrimitive = (T.GetInterface(strIPBPrimitive) != null);
                tinfo.isEnumerated = (T.GetInterface(strIPBEnum) != null);
                if (tinfo.isPrimitive || tinfo.isEnumerated)
                {
                    tinfo.valueGetter = GetPropertyNameForValue(T, true);
                    tinfo.valueSetter = GetPropertyNameForValue(T, false);
                }
            }
            else // normal types
            {
                // Non-system types implementing IPBEnum are treated the same as system
                // enumerations.
                if (T.GetInterface(strIPBEnum) != null)
                {
                    tinfo = new PSTypeInfo(T);
                    tinfo.typeName = GetPSTypeName(T);
                    tinfo.isPrimitive = (T.GetInterface(strIPBPrimitive) != null);
                    tinfo.isEnumerated = (T.GetInterface(strIPBEnum) != null);
                    if (tinfo.isPrimitive || tinfo.isEnumerated)
                    {
                        tinfo.valueGetter = GetPropertyNameForValue(T, true);
                        tinfo.valueSetter = GetPropertyNameForValue(T, false);
                    }
                }
                else
                {
                    // Only structure classes named "c__" plus at least one character are
                    // described, for example "c__point".
                    if (T.Name.Length < 4 || T.Name.Substring(0, 3) != "c__")
                        return null; // this works because NDbg6 uses class name debugging which requires "c__"
                    tinfo = new PSTypeInfo(T);
                    tinfo.typeName = GetPSTypeName(T);
                }
            }
            // Example: a getter "Ns.PBInt.get_Null" gives text before the last '.', "Ns.PBInt",
            // plus ".set", plus text from the last '_', "_Null", so the setter is
            // "Ns.PBInt.set_Null".
            tinfo.nullGetter = GetPropertyNameForNull(T, true);
            if (tinfo.nullGetter != null)
            {
                // Set the setter as well. a litte hack-ish but should work
                int ndx = tinfo.nullGetter.LastIndexOf('.');
                if (ndx > -1)
                {
                    tinfo.nullSetter = tinfo.nullGetter.Substring(0, ndx);
                    tinfo.nullSetter += ".set";
                    ndx = tinfo.nullGetter.LastIndexOf('_');
                    // A getter without '_' leaves the null setter unset.
                    if (ndx > -1)
                        tinfo.nullSetter += tinfo.nullGetter.Substring(ndx);
                    else
                        tinfo.nullSetter = null;
                }
            }
            return tinfo;
        }

        /*
         * Convert PowerScript global type name into a PB C# type name.
         */
        public string TypeNameToCS(string PSName)
        {
            // The switch compares in lowercase, but names it doesn't rewrite keep their case; the
            // lookups below ignore case anyway.
            switch (PSName.ToLower())
            {
                case "integer":
                    PSName = "int";
                    break;
                case "dec":
                    PSName = "decimal";
                    break;
                case "unsignedint":
                case "unsignedinteger":
                    PSName = "uint";
                    break;
                case "unsignedlong":
                    PSName = "ulong";
                    break;
                case "character":
                    PSName = "char";
                    break;
            }
            // A backtick marks a nested structure: "s_outer`s_inner" becomes "s_outer+c__s_inner",
            // then "c__s_outer+c__s_inner" below, the reverse of GetPSTypeName.
            if (PSName.IndexOf('`') >= 0)
                PSName = PSName.Replace("`", "+c__");
            // Tried in order: structure class, then the common, Win and Web "PB" system types; the
            // first hit wins.
            Type T = ReflectionOnlyGetTypeIgnoreCase("c__" + PSName);
            if (T == null)
                T = ReflectionOnlyGetTypeIgnoreCase("Sybase.PowerBuilder.PB" + PSName);
            if (T == null)
                T = ReflectionOnlyGetTypeIgnoreCase("Sybase.PowerBuilder.Win.PB" + PSName);
            if (T == null)
                T = ReflectionOnlyGetTypeIgnoreCase("Sybase.PowerBuilder.Web.PB" + PSName);
            if (T == null)
                return null;
            // The result is a C# full name, not a Type object.
            return T.FullName;
        }

        /*
         * Get PB array indexer for a given PB array class.
         */
        public string GetArrayIndexer(Type arrayType, int rank)
        {
            // Null for a rank below 1 or when no Item property takes exactly these argument types.
            Type[] argt = GetArrayIndexerArgTypes(arrayType, rank);
            if (argt == null) return null;
            string indexer = null;
            PropertyInfo prop = arrayType.GetProperty("Item", argt);
            if (prop != null)
                indexer = prop.DeclaringType.FullName + "." + prop.GetGetMethod().Name;
            return indexer;
        }

        /*
         * Get PB array indexer arg types.
         * If rank <= 3, we use one int for each dimension. For example, if
         * rank is 2, the indexer is int Item(int, int). 
         * If rank > 3, we hard code the method Item to take one int array type to represent
         * the whole subscripts. The method implementation will convert the subscripts back 
         * to the offset.
         */
        public Type[] GetArrayIndexerArgTypes(Type arrayType, int rank)
        {
            // Rank 2 gives two Int32 arguments; rank 5 gives a single Int32[] argument.
            if (rank < 1)
                return null;
            Type[] argt;
            if (rank > 3)
            {
                argt = new Type[1];
                argt[0] = typeof(Int32[]);
            }
            else
            {
                argt = new Type[rank];
                for (int i = 0; i < rank; i++)
                    argt[i] = typeof(Int32);
            }
            return argt;
        }

        /*
         * A reverse function of the above GetArrayIndexerArgTypes. Generate 
         * subscripts based on the . As mentioned in the above function, this 
         * is needed for the array dimension more than 3.
         */
        public Int32[] GenerateSubscripts(ArrayBound[] bounds, Int32 index)
        {
            // Decomposes a flat index with the first dimension varying fastest; each dimension's
            // size is upper minus lower plus one.
            if (index < 0)
                return null;
            Int32 nDim = bounds.Length;
            if (nDim < 1)
                return null;
            Int32[] subscripts = new Int32[nDim];
            Int32 left = index;
            for (int i=0; i<nDim; i++)
            {
                // Example: bounds 1..3 and 0..1 with index 4: 4 % 3 + 1 = 2, left 1; then 1 % 2 +
                // 0 = 1, left 0; subscripts are (2, 1).
                subscripts[i] = left % (bounds[i].upperBound - bounds[i].lowerBound + 1) + bounds[i].lowerBound;
                left = left / (bounds[i].upperBound - bounds[i].lowerBound + 1);
            }
            // A remainder past the last dimension means the index is out of range: index 6 with
            // the bounds above leaves 1, so null is returned.
            if (left > 0)
                return null;
            return subscripts;
        }

        /*
         * Get ElementType property getter of a PB array class. 
         */
        public string GetArrayElementTypeGetter(Type csArrayType)
        {
            string getter = null;
            // Null unless a readable public ElementType property exists, inherited or not.
            PropertyInfo prop = csArrayType.GetProperty("ElementType", BindingFlags.Instance | BindingFlags.Public);
            if (prop != null && prop.CanRead)
                getter = prop.DeclaringType.FullName + "." + prop.GetGetMethod().Name;
            return getter;
        }

        /*
         * Get the nearest PB classes.
         * For a given class, this method recursively looks down the
         * class hierarchy until it finds a class that has the pbsystemyes
         * attribute.
         */
        public string GetNearestSystemAncestor(Type T)
        {
            // Returns T itself when it carries the attribute; some class in T's chain has to carry
            // it.
            while (!ReflectionOnlyHasAttribute(T, strPBSystemAttribute))
                T = T.BaseType;
            return T.FullName;
        }

        /*
         * Get methods with a given name and argument numbers.
         */
        public MethodInfo[] GetMethods(Type classT, string funcName, int argNums)
        {
            // Collects candidates only; choosing among overloads is left to the caller.
            List<MethodInfo> mthdList = new List<MethodInfo>();
            if (classT != null)
            {
                // Subclasses of PBFunction_Object hold functions as static methods, and other
                // classes hold them as instance methods.
                if (classT.IsSubclassOf(ReflectionOnlyGetType(strPBFunction_Object)))
                    GetMethodList(classT, funcName, argNums, mthdList, true);
                else
                    GetMethodList(classT, funcName, argNums, mthdList, false);
            }
            else
            {
                // global levels
                classT = ReflectionOnlyGetType(strGlobalFunc);
                // Global functions may live in any of the three system-function classes; missing
                // classes are skipped and matches are concatenated in common, Win, Web order.
                if (classT != null)
                    GetMethodList(classT, funcName, argNums, mthdList, true);
                classT = ReflectionOnlyGetType(strGlobalFuncWin);
                if (classT != null)
                    GetMethodList(classT, funcName, argNums, mthdList, true);
                classT = ReflectionOnlyGetType(strGlobalFuncWeb);
                if (classT != null)
                    GetMethodList(classT, funcName, argNums, mthdList, true);
            }
            return mthdList.ToArray();
        }
        #endregion ISymbolConverter methods

        #region private methods
        /*
         * Create variable info from a field info object.
         */
        private VariableInfo CreateFieldInfo(FieldInfo fi, VariableScope scope)
        {
            // TypeToPS may return null for a type it doesn't recognise, and that null is stored as
            // the variable's type.
            VariableInfo vinfo = new VariableInfo(VariableType.NORMAL, TypeToPS(fi.FieldType));
            vinfo.csName = fi.Name;
            // Only static fields carrying the PBConstant attribute are flagged constant.
            if (fi.IsStatic)
                if (ReflectionOnlyHasAttribute(fi, strPBConstAttribute))
                    vinfo.isConst = true; // const var
            switch (scope)
            {
                case VariableScope.VAR_SCOPE_SHARED:
                    // Shared names come from the variable attribute, not from the prefixed C#
                    // field name.
                    vinfo.psName = GetSharedName(fi);
                    break;
                default:
                    // Global and instance names are the field name lowercased.
                    vinfo.psName = fi.Name.ToLower();
                    break;
            }
            return vinfo;
        }
        /*
         * Create variable info from a field info object.
         */
        private VariableInfo CreateArrayInfo(FieldInfo fi, VariableScope scope)
        {
            // Same as CreateFieldInfo but marked as an array, so the type description comes from
            // TypeToPS's PBArray branch.
            VariableInfo vinfo = new VariableInfo(VariableType.ARRAY, TypeToPS(fi.FieldType));
            vinfo.csName = fi.Name;
            if (fi.IsStatic)
                if (ReflectionOnlyHasAttribute(fi, strPBConstAttribute))
                    vinfo.isConst = true;
                    // const var
            switch (scope)
            {
                // Shared array names also come from the variable attribute.
                case VariableScope.VAR_SCOPE_SHARED:
                    vinfo.psName = GetSharedName(fi);
                    break;
                default:
                    vinfo.psName = fi.Name.ToLower();
                    break;
            }
            return vinfo;
        }

        /*
         * Create variable info from a property info object.
         */
        private VariableInfo CreatePropertyInfo(PropertyInfo pi, VariableScope scope)
        {
            // Properties record getter and setter method names, non-public accessors included,
            // instead of a field to read.
            VariableInfo vinfo = new VariableInfo(VariableType.PROPERTY, TypeToPS(pi.PropertyType));
            if (pi.CanRead)
                vinfo.propGetter = pi.DeclaringType.FullName + "." + pi.GetGetMethod(true).Name;
            if (pi.CanWrite)
                vinfo.propSetter = pi.DeclaringType.FullName + "." + pi.GetSetMethod(true).Name;
            vinfo.psName = pi.Name.ToLower();
            // The C# name is a case-insensitive match for "_" plus the property name among
            // non-public instance fields of the declaring class, for example "_title" for "Title";
            // without one, csName stays unset.
            FieldInfo rfi = pi.DeclaringType.GetField('_' + pi.Name, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.NonPublic);
            if (rfi != null)
                vinfo.csName = rfi.Name;
            return vinfo;
        }

        /*
         * Get shared variable prefix name.
         */
        private string GetSharedName(FieldInfo fi)
        {
            // The variable attribute's first constructor argument is its kind, read by
            // IsSharedVar; the second is the PowerScript name.
            CustomAttributeData[] cads;
            cads = ReflectionOnlyGetAttributes(fi, strPBVariableAttribute);
            // Null when the field has no variable attribute.
            if (cads.Length == 0)
                return null;
            return (string)cads[0].ConstructorArguments[1].Value;
        }

        /*
         * Load indirectly referred assemblies. We currently hard code the window assembly
         * and Microsoft system assembly.
         */
        private Assembly AppDomainReflectionOnlyAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // dynamically load dependent assembly            
            String assemblyPath;
            // args.Name is a display name; the simple name before the first comma plus ".dll" is
            // the file looked for.
            if (args.Name.IndexOf("Sybase.") >= 0)
            {
                // Sybase assemblies are expected beside the application assembly.
                int last = _applicationAssemblyPath.LastIndexOf("\\");
                assemblyPath = _applicationAssemblyPath.Substring(0, last) + "\\" + args.Name.Substring(0, args.Name.IndexOf(',')) + ".dll";
            }
            else
            {
                StringBuilder sb = new StringBuilder(256);
                // Gets the Windows system directory; removing its last folder below gives the
                // Windows root, where the framework folder is appended.
                GetSystemDirectory(sb, sb.Capacity);
                string path = sb.ToString();
                // removing \system32\ folder
                int idx = path.LastIndexOf(Path.DirectorySeparatorChar);
                path = path.Substring(0, idx);

                assemblyPath = path + strMSSysPath + args.Name.Substring(0, args.Name.IndexOf(',')) + ".dll";
            }
            // ReflectionOnlyLoadFrom throws if the file is missing, so that case surfaces as a
            // load failure rather than a null result.
            Assembly assembly = Assembly.ReflectionOnlyLoadFrom(assemblyPath);
            if (assembly != null)
                _loadedAssemblies.Add(assembly);

            return assembly;
        }

        /*
         * Get a type from the global assembly list, which is managed by NDbgEngine.
         */
        private Type ReflectionOnlyGetType(string typeName)
        {
            // First pass is exact and case-sensitive; assemblies are searched in list order and
            // the first match wins.
            foreach (Assembly asmb in _loadedAssemblies)
            {
                Type t = asmb.GetType(typeName);
                if (t != null) return t;
            }
            // Not found yet. Since NDbgEngine passes in the full name, N replaces
            // the nested heridity class' delimiter '+' with '.'. This code is to
            // fix that.
            if (typeName.IndexOf('.') >= 0)
                typeName = typeName.Replace('.', '+');
            // Every '.' is replaced, namespace dots included, so "c__s_outer.c__s_inner" becomes
            // "c__s_outer+c__s_inner".
            foreach (Assembly asmb in _loadedAssemblies)
            {
                Type t = asmb.GetType(typeName);
                if (t != null) return t;
            }
            // still not found.
            return null;
        }

        /*
         * Get a type from the global assembly list, which is managed by NDbgEngine.
         */
        private Type ReflectionOnlyGetTypeIgnoreCase(string typeName)
        {
            foreach (Assembly asmb in _loadedAssemblies)
            {
                // GetType with throwOnError false and ignoreCase true, so a miss just moves on to
                // the next assembly.
                Type t = asmb.GetType(typeName, false, true);
                if (t != null) return t;
            }
            return null;
        }

        /*
         * Check a MemberInfo object if it has a pbsystemyes attribute.
         */
        private bool ReflectionOnlyHasAttribute(MemberInfo mi, string Attrib)
        {
            // CustomAttributeData works on reflection-only members. Matching is on the exact
            // attribute type name, so an attribute derived from it does not count.
            IList<CustomAttributeData> lcad = CustomAttributeData.GetCustomAttributes(mi);
            if (lcad.Count == 0) return false;
            foreach (CustomAttributeData cad in lcad)
            {
                if (cad.Constructor.DeclaringType.FullName == Attrib)
                    return true;
            }
            return false;
        }

        /*
         * Get the attributes of a given type on a MemberInfo object.
         */
        private CustomAttributeData[] ReflectionOnlyGetAttributes(MemberInfo mi, string Attrib)
        {
            IList<CustomAttributeData> lcad = CustomAttributeData.GetCustomAttributes(mi);
            // Returns an empty array rather than null, so callers can test Length.
            if (lcad.Count == 0) return new CustomAttributeData[0];
            List<CustomAttributeData> ltcads = new List<CustomAttributeData>();
            foreach (CustomAttributeData cad in lcad)
            {
                if (cad.Constructor.DeclaringType.FullName == Attrib)
                    ltcads.Add(cad);
            }
            return ltcads.ToArray();
        }

        private bool IsSharedVar(MemberInfo mi)
        {
            // Shared variables exist only as members declared on the application class.
            if (mi.DeclaringType != GetApplication())
                return false; // this is not in the application class
            CustomAttributeData[] cads;
            cads = ReflectionOnlyGetAttributes(mi, strPBVariableAttribute);
            if (cads.Length == 0)
                return false;
            // Only the first variable attribute is checked; kind 1 means shared.
            if ((int)cads[0].ConstructorArguments[0].Value == VariableKindValue(VariableKind.kSharedVar))
                return true;
            return false;
        }

        private bool IsGlobalVar(FieldInfo fi)
        {
            // Global variables exist only as members declared on the application class.
            if (fi.DeclaringType != GetApplication())
                return false; // this is not in the application class
            CustomAttributeData[] cads;
            cads = ReflectionOnlyGetAttributes(fi, strPBVariableAttribute);
            if (cads.Length > 0)
            {
                // An attribute with kind 0 makes the field global.
                if ((int)cads[0].ConstructorArguments[0].Value == VariableKindValue(VariableKind.kGlobalVar))
                    return true;
            }
            else
            {
                // for the default global variable attribute compatibility issue
                if (ReflectionOnlyHasAttribute(fi.ReflectedType, strPBSystemAttribute))
                    return false; // it's from some system classes
                // Fallback naming rule: a field "gnv_app" of type "c__gnv_app" counts as global.
                if ("c__" + fi.Name == fi.FieldType.Name)
                    return true;
            }
            return false;
        }
        private bool IsGlobalVar(PropertyInfo pi)
        {
            // Same rule as the field overload, applied to a property's type.
            if (pi.DeclaringType != GetApplication())
                return false; // this is not in the application class
            CustomAttributeData[] cads;
            cads = ReflectionOnlyGetAttributes(pi, strPBVariableAttribute);
            if (cads.Length > 0)
            {
                if ((int)cads[0].ConstructorArguments[0].Value == VariableKindValue(VariableKind.kGlobalVar))
                    return true;
            }
            else
            {
                // for the default global variable attribute compatibility issue
                if (ReflectionOnlyHasAttribute(pi.PropertyType, strPBSystemAttribute))
                    return false; // it's from some system classes
                // A property named like its "c__" structure type counts as global.
                if ("c__" + pi.Name == pi.PropertyType.Name)
                    return true;
            }
            return false;
        }

        private bool IsVariableOfType()
        {
            return false;
        }

        private int VariableKindValue(VariableKind kind)
        {
            // Integer codes as stored in the variable attribute's first constructor argument;
            // other kinds give -1.
            switch (kind)
            {
                case VariableKind.kGlobalVar:
                    return 0;
                case VariableKind.kSharedVar:
                    return 1;
                default:
                    return -1;
            }
        }

        /*
         * Find the C# name of an instance variable: the inverse of the names
         * GetInstanceFields gives. Null when T has no such variable.
         */
        private string FindFieldName(Type T, string psName)
        {
            // Rebuilds the full instance listing on each call; the first case-insensitive psName
            // match gives its csName, which stays unset for a property without a backing field.
            foreach (VariableInfo vi in GetInstanceFields(T))
                if (string.Compare(vi.psName, psName, true) == 0)
                    return vi.csName;
            return null;
        }

        private string GetPropertyNameForValue(Type T, bool IsGetter)
        {
            string accessorName = null;
            // Only primitive and enumerated types expose a Value accessor; everything else gives
            // null.
            if (T.GetInterface(strIPBPrimitive) != null || T.GetInterface(strIPBEnum) != null)
            {
                // DeclaredOnly: a Value inherited from a base class is not found, and the name
                // uses T's own full name.
                PropertyInfo prop = T.GetProperty("Value", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public);
                if (prop != null)
                {
                    if (IsGetter)
                    {
                        if (prop.CanRead)
                            accessorName = T.FullName + "." + prop.GetGetMethod().Name;
                    }
                    else if (prop.CanWrite)
                        accessorName = T.FullName + "." + prop.GetSetMethod().Name;
                }
            }
            return accessorName;
        }

        private string GetPropertyNameForNull(Type T, bool IsGetter)
        {
            string accessorName = null;
            // Primitive and enumerated types must declare Null themselves, as with Value.
            if (T.GetInterface(strIPBPrimitive) != null || T.GetInterface(strIPBEnum) != null)
            {
                PropertyInfo prop = T.GetProperty("Null", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public);
                if (prop != null)
                {
                    if (IsGetter)
                    {
                        if (prop.CanRead)
                            accessorName = T.FullName + "." + prop.GetGetMethod().Name;
                    }
                    else if (prop.CanWrite)
                        accessorName = T.FullName + "." + prop.GetSetMethod().Name;
                }
            }
            else
            {
                // for struct types. Null property has many definitions. We
                // use the default inheritance for finding the correct one.
                PropertyInfo prop = T.GetProperty("Null", BindingFlags.Instance | BindingFlags.Public);
                // Here the name uses the declaring class, which may be a base class.
                if (prop != null)
                {
                    if (IsGetter)
                    {
                        if (prop.CanRead)
                            accessorName = prop.DeclaringType.FullName + "." + prop.GetGetMethod().Name;
                    }
                    else if (prop.CanWrite)
                        accessorName = prop.DeclaringType.FullName + "." + prop.GetSetMethod().Name;
                }
            }
            return accessorName;
        }
        private string GetPSTypeName(Type T)
        {
            string psName = null;
            // System and primitive types drop a "PB" prefix: a type named "PBString" gives
            // "string"; "PB" alone gives null.
            if (ReflectionOnlyHasAttribute(T, strPBSystemAttribute) || T.GetInterface(strIPBPrimitive) != null)
            {
                if (T.Name.Length >= 3 && T.Name.Substring(0, 2) == "PB")
                    psName = T.Name.Substring(2);
            }
            else if (T.GetInterface(strIPBEnum) != null)
            {
                // Enumerations drop "PB" and "Value": "PBColorValue" has length 12, Substring(2,
                // 5) gives "Color", lowercased to "color".
                if (T.Name.Length >= 8 && T.Name.Substring(0, 2) == "PB" && T.Name.Substring(T.Name.Length - 5) == "Value")
                    psName = T.Name.Substring(2, T.Name.Length - 7);
            }
            else
            {
                // for structure
                // using the nested class name as the structure name. it's
                // beginning with c__.
                if (T.FullName.Length >= 4 && T.FullName.Substring(0, 3) == "c__")
                    psName = T.FullName.Substring(3);
                // Nested structures: "s_outer+c__s_inner" becomes "s_outer`s_inner", the form
                // TypeNameToCS turns back.
                if (psName != null && psName.IndexOf("+c__") > 0)
                    psName = psName.Replace("+c__", "`");
            }
            // Null when no rule matched; otherwise always lowercase.
            if (psName != null) psName = psName.ToLower();
            return psName;
        }

        /// <summary>
        /// get globl or instance methods satisfying conditions
        /// </summary>
        private void GetMethodList(Type T, string funcName, int argNums, List<MethodInfo> mthdList, bool isGlobal)
        {
            // Lists every method, inherited non-private ones included, then filters by name
            // ignoring case, static or instance, and exact parameter count.
            MethodInfo[] mthds = T.GetMethods(BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            foreach (MethodInfo mthd in mthds)
            {
                if (string.Compare(funcName, mthd.Name, true) != 0)
                    continue;
                // global function or instance function
                if (isGlobal && !mthd.IsStatic) 
                    continue;
                // Global lookups keep only static methods, and instance lookups keep only instance
                // methods.
                if (!isGlobal && mthd.IsStatic) 
                    continue; 
                // check func argument numbers
                if (argNums != mthd.GetParameters().Length)
                    continue;
                // need to make sure that both function and class contain/lack
                // the Attribute
                if (ReflectionOnlyHasAttribute(mthd, strPBSystemAttribute) != ReflectionOnlyHasAttribute(mthd.DeclaringType, strPBSystemAttribute))
                    continue;
                // A method qualifies only when having the PBSystem attribute matches its class
                // having it, and having PBFunction matches its class having PBGroup.
                if (ReflectionOnlyHasAttribute(mthd, strFuncAttribute) != ReflectionOnlyHasAttribute(mthd.DeclaringType, strPBGroupAttribute))
                    continue;
                // Appended to the caller's list, so results from several classes accumulate in
                // call order.
                mthdList.Add(mthd);
            }
        }
        #endregion private methods
    }
}
