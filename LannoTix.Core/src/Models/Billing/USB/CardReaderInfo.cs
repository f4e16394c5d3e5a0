/*
 * Tracks what one card reader holds, either a CPS with its InfoPS or a Vitale card, and exposes a
 * display text, CardInfo, derived from that state. SetInfoPS and SetInfoVitale store the card
 * data, mark the reader unlocked and then set CardType; Reset clears the data but keeps CardType.
 * Setters raise change notifications only on real changes, and those that feed CardInfo raise it
 * as well, as do the selection methods that change nested objects.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using LannoTix.Core.Models.Billing.FSVData.Physicians;
using LannoTix.Core.Models.Billing.FSVData.Vitale;
using System;
using System.Linq;

namespace LannoTix.Core.Models.Billing.USB;

internal class CardReaderInfo : ObservableObject
{
	private string _codePraticien;
	private CardType _cardType;
	private InfoPS _infoPS;
	private VitaleCard _vitaleCard;
	private bool _isUnlocked;

	/// <summary>
	/// Constructor
	/// </summary>
	public CardReaderInfo(int id, string deviceName)
	{
		DeviceName = deviceName;
		Id = id;
	}

	public int Id { get; }
	public string DeviceName { get; }

	public string CodePraticien
	{
		get
		{
			return _codePraticien;
		}

		set
		{
			if (string.Equals(_codePraticien, value, StringComparison.Ordinal))
				return;
			_codePraticien = value;
			OnPropertyChanged(nameof(CodePraticien));
		}
	}

	public CardType CardType
	{
		get
		{
			return _cardType;
		}

		set
		{
			if (_cardType == value)
				return;
			_cardType = value;
			// CardInfo is computed, so it is raised whenever one of its inputs changes.
			OnPropertyChanged(nameof(CardInfo));
			OnPropertyChanged(nameof(CardType));
		}
	}

	public InfoPS InfoPS
	{
		get
		{
			return _infoPS;
		}

		set
		{
			if (Equals(_infoPS, value))
				return;
			_infoPS = value;
			OnPropertyChanged(nameof(CardInfo));
			OnPropertyChanged(nameof(InfoPS));
		}
	}

	public VitaleCard VitaleCard
	{
		get
		{
			return _vitaleCard;
		}

		set
		{
			if (Equals(_vitaleCard, value))
				return;
			_vitaleCard = value;
			OnPropertyChanged(nameof(CardInfo));
			OnPropertyChanged(nameof(VitaleCard));
		}
	}

	public bool IsUnlocked
	{
		get
		{
			return _isUnlocked;
		}

		set
		{
			if (_isUnlocked == value)
				return;
			_isUnlocked = value;
			OnPropertyChanged(nameof(IsUnlocked));
		}
	}

	/// <summary>
	/// Vitale example: with no selected beneficiary and two on the card the text is "Bénéficiaire
	/// non sélectionné", while with exactly one that beneficiary's name is shown.
	/// </summary>
	public string CardInfo
	{
		get
		{
			switch (CardType)
			{
				case CardType.None:
					return "Lecteur vide";
				case CardType.Undefined:
					return "Carte inconnue";
				case CardType.CPS:
				{
					if (InfoPS == null)
						return "CPS";

					// The situation is appended only when one is selected and the card has more
					// than one; TitulairePS must be non-null here.
					return InfoPS.SelectedSituationPS != null && InfoPS.SituationsPS.Count > 1 ?
						$"{InfoPS.TitulairePS.NomPS} {InfoPS.TitulairePS.PrenomPS} - {InfoPS.SelectedSituationPS}" :
						$"{InfoPS.TitulairePS.NomPS} {InfoPS.TitulairePS.PrenomPS}";
				}

				case CardType.Vitale:
				{
					if (VitaleCard == null)
						return "Carte Vitale";

					if (VitaleCard.SelectedBeneficiaire != null)
						return VitaleCard.SelectedBeneficiaire.ToString();

					// Beneficiaires must be non-null when no beneficiary is selected.
					if (VitaleCard.Beneficiaires.Count == 1)
						return VitaleCard.Beneficiaires.First().ToString();

					return "Bénéficiaire non sélectionné";
				}

				default:
					// Any CardType value outside the four handled ones throws.
					throw new ArgumentOutOfRangeException();
			}
		}
	}

	/// <summary>
	/// Clear card informations
	/// </summary>
	public void Reset()
	{
		// CardType is not reset, so CardInfo falls back to the generic "CPS" or "Carte Vitale"
		// text.
		CodePraticien = null;
		InfoPS = null;
		VitaleCard = null;
		IsUnlocked = false;
	}

	/// <summary>
	/// Set Vitale informations
	/// </summary>
	public void SetInfoVitale(VitaleCard vitaleCard)
	{
		VitaleCard = vitaleCard;
		IsUnlocked = true;
		CardType = CardType.Vitale;
	}

	/// <summary>
	/// Set CPS informations
	/// </summary>
	public void SetInfoPS(string password, InfoPS infoPS)
	{
		InfoPS = infoPS;
		CodePraticien = password;
		IsUnlocked = true;
		CardType = CardType.CPS;
	}

	/// <summary>
	/// Set CPS selected situation
	/// </summary>
	public void SetSituationPS(SituationPS situationPS)
	{
		// InfoPS must be non-null; changing a nested property bypasses the InfoPS setter, so
		// CardInfo is raised by hand.
		InfoPS.SelectedSituationPS = situationPS;
		OnPropertyChanged(nameof(CardInfo));
	}

	/// <summary>
	/// Set Vitale selected beneficiary
	/// </summary>
	public void SetBeneficiaire(VitaleBeneficiaire beneficiaire)
	{
		VitaleCard.SelectedBeneficiaire = beneficiaire;
		OnPropertyChanged(nameof(CardInfo));
	}
}
