namespace LannoTix.Core.Interfaces.Pages;

/// <summary>
/// Key under which the host registers its cards page (Vitale and CPS readers) in PageUnity.
/// </summary>
public interface ICardsPage
{
}
