/*
 * Stand-in for a compiled application: script classes become C# classes named
 * "c__" + script name, with no namespace, built on the runtime stand-in.
 */
using Sybase.PowerBuilder;
using Sybase.PowerBuilder.Win;

public class c__sample : PBApplication
{
    [PBVariable(0, "gs_user")]
    public PBstring gs_user;
    [PBVariable(0, "gi_scores")]
    public PBBoundedArray gi_scores;
    // global by the older convention: no attribute, named like its class
    public c__w_main w_main;
    [PBVariable(1, "si_opened")]
    public PBint w_main_si_opened;
    // global and shared variables declared as properties over "_" + name fields
    private PBint _gl_count;
    [PBVariable(0, "gl_count")]
    public PBint gl_count { get { return _gl_count; } set { _gl_count = value; } }
    private PBint _w_main_si_mode;
    [PBVariable(1, "si_mode")]
    private PBint w_main_si_mode { get { return _w_main_si_mode; } set { _w_main_si_mode = value; } }
}

public class c__w_main : PBwindow
{
    [PBConstant]
    public static PBint MAXROWS;
    public PBstring is_name;
    protected PBint ii_count;
    public PBBoundedArray ii_rows;
    public System.Uri iu_home;

    /*
     * Add delta to the count.
     */
    public PBint of_add(PBint delta)
    {
        return new PBint { Value = ii_count.Value + delta.Value };
    }

    public struct c__str_row
    {
        public PBint id;
    }
}

public struct c__s_point
{
    public PBint x;
    public PBint y;
}

public class c__f_sum : PBFunction_Object
{
    /*
     * Sum of two integers.
     */
    public static PBint f_sum(PBint a, PBint b)
    {
        return new PBint { Value = a.Value + b.Value };
    }
}
