/*
 * Declares option enumerations for kernel calculations: how intervals are chosen, which source is
 * used, single- and dual-source outputs, bandwidth modes and kernel shapes. Each member takes an
 * implicit integer in declaration order starting at zero, so reordering or inserting members
 * changes any value that is stored or cast as a number.
 */
namespace Interpolation
{
    public enum KERNEL_INTERVAL_CHOICE
    {
        KERNEL_INTERVAL_CHOICE_NUMBER_BINS,
        KERNEL_INTERVAL_CHOICE_DISTANCE_BINS
    }
    public enum KERNEL_SOURCE
    {
        KERNEL_SOURCE_PRIMARY,
        KERNEL_SOURCE_SECONDARY
    }

    public enum KERNEL_SINGLE_CALC
    {
        KERNEL_SINGLE_CALC_ABS_DENSITY,
        KERNEL_SINGLE_CALC_REL_DENSITY,
        KERNEL_SINGLE_CALC_PROBABILITY
    }
    public enum KERNEL_DUAL_CALC
    {
        KERNEL_DUAL_CALC_RATIO,
        KERNEL_DUAL_CALC_LOG_RATIO,
        KERNEL_DUAL_CALC_ABS_DIFF,
        KERNEL_DUAL_CALC_REL_DIFF,
        KERNEL_DUAL_CALC_ABS_SUM,
        KERNEL_DUAL_CALC_REL_SUM
    }

    public enum KERNEL_BANDWIDTH
    {
        KERNEL_BANDWIDTH_ADAPTIVE,
        KERNEL_BANDWIDTH_FIXED_INTERVAL,
        KERNEL_BANDWIDTH_VAR_INTERVAL
    }

    public enum KERNEL_DENSITY_CALC
    {
        KERNEL_DENSITY_CALC_NORMAL,
        KERNEL_DENSITY_CALC_UNIFORM,
        KERNEL_DENSITY_CALC_QUARTIC,
        KERNEL_DENSITY_CALC_TRIANGULAR,
        KERNEL_DENSITY_CALC_NEGATIVE_EXP
    }
}
