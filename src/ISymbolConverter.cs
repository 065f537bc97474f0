using System;
using System.Reflection;

namespace Sybase.PowerBuilder.Debugger.SymbolMapping
{
    /*
     * Converts script symbols (variables, types, arrays and functions) to the
     * C# members of the debugged application's assemblies.
     */
    public interface ISymbolConverter
    {
        bool SetApplicationType(string asmPath, string csCustomerAppName);
        Type GetApplication();
        Type GetType(string csType);
        VariableInfo[] GetInstanceFields(Type T);
        VariableInfo[] GetGlobalVars();
        VariableInfo[] GetSharedVars();
        string VariableNameToPS(Type T, string csName, VariableScope scope);
        string VariableNameToCS(Type T, string psName, VariableScope scope);
        PSTypeInfo TypeToPS(Type T);
        string TypeNameToCS(string PSName);
        string GetArrayIndexer(Type arrayType, int rank);
        Type[] GetArrayIndexerArgTypes(Type arrayType, int rank);
        Int32[] GenerateSubscripts(ArrayBound[] bounds, Int32 index);
        string GetArrayElementTypeGetter(Type csArrayType);
        string GetNearestSystemAncestor(Type T);
        MethodInfo[] GetMethods(Type classT, string funcName, int argNums);
    }

    public enum VariableType { NORMAL, ARRAY, PROPERTY }

    public enum VariableScope { VAR_SCOPE_FIELD, VAR_SCOPE_GLOBAL, VAR_SCOPE_SHARED }

    internal enum VariableKind { kGlobalVar, kSharedVar }

    /*
     * A script variable and the C# member behind it.
     */
    public class VariableInfo
    {
        public VariableType varType;
        public PSTypeInfo typeInfo;
        public string psName;
        public string csName;
        public string propGetter;
        public string propSetter;
        public bool isConst;

        /*
         * Keep the variable's kind and the script view of its type.
         */
        public VariableInfo(VariableType varType, PSTypeInfo typeInfo)
        {
            this.varType = varType;
            this.typeInfo = typeInfo;
        }
    }

    /*
     * A C# type in script terms, with the getters and setters that reach its
     * value, null flag and array bounds.
     */
    public class PSTypeInfo
    {
        public Type csType;
        public string typeName;
        public string valueGetter;
        public string valueSetter;
        public string nullGetter;
        public string nullSetter;
        public string rankGetter;
        public string sizeGetter;
        public string lowerBoundGetter;
        public string upperBoundGetter;
        public bool isPSArray;
        public bool isPrimitive;
        public bool isEnumerated;

        /*
         * Keep the C# type described.
         */
        public PSTypeInfo(Type csType)
        {
            this.csType = csType;
        }
    }

    /*
     * The bounds of one array dimension.
     */
    public struct ArrayBound
    {
        public Int32 lowerBound;
        public Int32 upperBound;
    }
}
