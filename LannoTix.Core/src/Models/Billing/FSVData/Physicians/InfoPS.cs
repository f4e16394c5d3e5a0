/*
 * Pairs the TitulairePS group 1 with the SituationsPS list group 2.
 */
using LannoTix.Core.Helpers.Billing;

namespace LannoTix.Core.Models.Billing.FSVData.Physicians;

internal class InfoPS
{
    [DataMapping(GroupId = 1)]
    public TitulairePS TitulairePS { get; set; }
    
    [DataMapping(GroupId = 2)]
    public List<SituationPS> SituationsPS { get; set; }
    
    /// <summary>
    /// Carries no DataMapping attribute, unlike the two groups.
    /// </summary>
    public SituationPS SelectedSituationPS { get; set; }
}
