/*
 * Eight pass-mode combinations, numbered 1 to 8 in declared order.
 */
using UnityEngine;

public enum PassModeTemplate
{
    Cd_Cp_Tp = 1,
    Cd_NCp_Tp,
    Cd_Cp_NTp,
    Cd_NCp_NTp,
    NCd_Cp_Tp,
    NCd_NCp_Tp,
    NCd_Cp_NTp,
    NCd_NCp_NTp,
}
