/*
 * Stand-in for the application runtime that compiled applications are built
 * on. It holds only the types and members the symbol converter looks up by
 * name in an application's metadata.
 */
using System;

namespace Sybase.PowerBuilder
{
    public class PBSystemAttribute : Attribute { }

    public class PBConstantAttribute : Attribute { }

    public class PBGroupAttribute : Attribute { }

    public class PBFunctionAttribute : Attribute { }

    public class PBVariableAttribute : Attribute
    {
        public readonly int kind;
        public readonly string name;

        /*
         * kind 0 marks a global variable, 1 a shared one; name is its script name.
         */
        public PBVariableAttribute(int kind, string name)
        {
            this.kind = kind;
            this.name = name;
        }
    }

    public interface IPBPrimitive { }

    public interface IPBEnum { }

    public class PBApplication { }

    public class PBFunction_Object { }

    public class PBArray
    {
        protected object[] _items;
        protected int[] _lowerBounds;
        protected int[] _upperBounds;
        protected Type _elementType;

        public int Rank { get { return _lowerBounds.Length; } }
        public Type ElementType { get { return _elementType; } }
        public object this[int i] { get { return this[new[] { i }]; } set { this[new[] { i }] = value; } }
        public object this[int i, int j] { get { return this[new[] { i, j }]; } set { this[new[] { i, j }] = value; } }
        public object this[int i, int j, int k] { get { return this[new[] { i, j, k }]; } set { this[new[] { i, j, k }] = value; } }
        public object this[int[] subscripts] { get { return _items[Offset(subscripts)]; } set { _items[Offset(subscripts)] = value; } }

        /*
         * Number of elements.
         */
        public int GetSize()
        {
            return _items.Length;
        }

        /*
         * Lower bound of dimension dim, counted from 1.
         */
        public int GetLowerBound(int dim)
        {
            return _lowerBounds[dim - 1];
        }

        /*
         * Upper bound of dimension dim, counted from 1.
         */
        public int GetUpperBound(int dim)
        {
            return _upperBounds[dim - 1];
        }

        /*
         * Element offset of the subscripts, the first dimension varying fastest.
         */
        private int Offset(int[] subscripts)
        {
            int offset = 0;
            for (int i = subscripts.Length - 1; i >= 0; i--)
                offset = offset * (_upperBounds[i] - _lowerBounds[i] + 1) + subscripts[i] - _lowerBounds[i];
            return offset;
        }
    }

    public class PBBoundedArray : PBArray { }

    [PBSystem]
    public class PBint : IPBPrimitive
    {
        private int _value;
        private bool _null;

        public int Value { get { return _value; } set { _value = value; } }
        public bool Null { get { return _null; } set { _null = value; } }
    }

    [PBSystem]
    public class PBstring : IPBPrimitive
    {
        private string _value;
        private bool _null;

        public string Value { get { return _value; } set { _value = value; } }
        public bool Null { get { return _null; } set { _null = value; } }
    }

    public class PBalignmentValue : IPBEnum
    {
        private int _value;

        public int Value { get { return _value; } set { _value = value; } }
    }

    [PBSystem, PBGroup]
    public class PBSystemFunctions
    {
        /*
         * Length of a string.
         */
        [PBSystem, PBFunction]
        public static PBint Len(PBstring s)
        {
            return new PBint { Value = s.Value.Length };
        }
    }
}

namespace Sybase.PowerBuilder.Win
{
    [PBSystem]
    public class PBwindow
    {
        private PBstring _title;

        [PBSystem]
        public PBstring Title { get { return _title; } set { _title = value; } }
    }

    [PBSystem]
    public class PBSystemFunctions
    {
        /*
         * Whether a window is open.
         */
        [PBSystem]
        public static bool IsValid(PBwindow w)
        {
            return w != null;
        }
    }
}
