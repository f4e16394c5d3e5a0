/*
 * Gathers the inputs of an ADRi rights request from a Vitale card: the constructor copies the
 * insured person's NIR, key, regime, organisme and centre, plus the chosen beneficiary's NIR, key
 * and birth rank. BirthDate is not set there; IsValid parses the beneficiary's birth date and
 * stores it, so IsValid must run before BirthDate is read. Each setter ignores an equal value and
 * otherwise raises PropertyChanged.
 */
using LannoTix.Core.Models.Billing.FSVData.Vitale;
using Mobile.Core.Views;
using System;
using Calnotia.Billing.Models.Enums;
using Calnotia.Billing.Helpers;

namespace LannoTix.Core.Models.Billing.TLSi;

internal class ADRiRequestInfo : PropertyNotification
{
	/// <summary>
	/// Kept from the constructor only for IsValid; stays null with the parameterless constructor.
	/// </summary>
	private readonly VitaleIdentite _beneficiaire;
	private string _assureNir;
	private string _assureCleNir;
	private bool _isBeneficiaireDifferent;
	private string _beneficiaireNir;
	private string _beneficiaireCleNir;
	private int _rangNaissance;
	private DateTime _birthDate;
	private CodeRegime _grandRegime;
	private short _organisme;
	private short _centreGestionnaire;

	/// <summary>
	/// Default constructor
	/// </summary>
	public ADRiRequestInfo() { }

	/// <summary>
	/// Constructor
	/// </summary>
	public ADRiRequestInfo(VitaleDonneesAssure vitaleDonneesAssure, VitaleBeneficiaire vitaleBeneficiaire)
	{
		// Both arguments and the beneficiary's Identite must be non-null, since their members are
		// read directly.
		_beneficiaire = vitaleBeneficiaire.Identite;
		RangNaissance = _beneficiaire.RangNaissance;

		BeneficiaireNir = _beneficiaire.Nir;
		BeneficiaireCleNir = _beneficiaire.CleNir;
		AssureNir = vitaleDonneesAssure.NumeroNationalImmatriculation;
		AssureCleNir = vitaleDonneesAssure.CleNir;
		GrandRegime = vitaleDonneesAssure.CodeRegime;
		Organisme = vitaleDonneesAssure.CaisseGestionnaire;
		CentreGestionnaire = vitaleDonneesAssure.CentreGestionnaire;

		// False when the beneficiary has no NIR or has the insured person's NIR; for example
		// insured NIR A with beneficiary NIR B gives true, while B null or equal to A gives false.
		IsBeneficiaireDifferent = BeneficiaireNir != null && AssureNir != BeneficiaireNir;
	}

	public bool IsValid()
	{
		// With no beneficiary there is no birth date to check, so the request counts as valid and
		// BirthDate keeps its default.
		if (_beneficiaire == null)
			return true;

		// When ToDateTime fails, BirthDate keeps its previous value and false is returned.
		if (!_beneficiaire.DateNaissance.ToDateTime(out DateTime dateNaissanceOut))
			return false;

		BirthDate = dateNaissanceOut;
		return true;
	}

	public string AssureNir
	{
		get
		{
			return _assureNir;
		}

		set
		{
			// Ordinal comparison means only an exact character match skips the notification;
			// setting null over null raises nothing.
			if (string.Equals(_assureNir, value, StringComparison.Ordinal))
				return;

			_assureNir = value;

			RaisePropertyChanged(nameof(AssureNir));
		}
	}

	public string AssureCleNir
	{
		get
		{
			return _assureCleNir;
		}

		set
		{
			if (string.Equals(_assureCleNir, value, StringComparison.Ordinal))
				return;

			_assureCleNir = value;

			RaisePropertyChanged(nameof(AssureCleNir));
		}
	}

	public bool IsBeneficiaireDifferent
	{
		get
		{
			return _isBeneficiaireDifferent;
		}

		set
		{
			if (_isBeneficiaireDifferent == value)
				return;

			_isBeneficiaireDifferent = value;

			RaisePropertyChanged(nameof(IsBeneficiaireDifferent));
		}
	}

	public string BeneficiaireNir
	{
		get
		{
			return _beneficiaireNir;
		}

		set
		{
			if (string.Equals(_beneficiaireNir, value, StringComparison.Ordinal))
				return;

			_beneficiaireNir = value;

			RaisePropertyChanged(nameof(BeneficiaireNir));
		}
	}

	public string BeneficiaireCleNir
	{
		get
		{
			return _beneficiaireCleNir;
		}

		set
		{
			if (string.Equals(_beneficiaireCleNir, value, StringComparison.Ordinal))
				return;

			_beneficiaireCleNir = value;

			RaisePropertyChanged(nameof(BeneficiaireCleNir));
		}
	}

	public int RangNaissance
	{
		get
		{
			return _rangNaissance;
		}

		set
		{
			if (_rangNaissance == value)
				return;

			_rangNaissance = value;

			RaisePropertyChanged(nameof(RangNaissance));
		}
	}

	public DateTime BirthDate
	{
		get
		{
			return _birthDate;
		}

		set
		{
			// DateTime.Equals compares ticks only, so a value differing only in Kind counts as
			// equal and raises nothing.
			if (DateTime.Equals(_birthDate, value))
				return;

			_birthDate = value;

			RaisePropertyChanged(nameof(BirthDate));
		}
	}

	public CodeRegime GrandRegime
	{
		get
		{
			return _grandRegime;
		}

		set
		{
			if (_grandRegime == value)
				return;

			_grandRegime = value;

			RaisePropertyChanged(nameof(GrandRegime));
		}
	}

	public short Organisme
	{
		get
		{
			return _organisme;
		}

		set
		{
			if (_organisme == value)
				return;

			_organisme = value;

			RaisePropertyChanged(nameof(Organisme));
		}
	}

	public short CentreGestionnaire
	{
		get
		{
			return _centreGestionnaire;
		}

		set
		{
			if (_centreGestionnaire == value)
				return;

			_centreGestionnaire = value;

			RaisePropertyChanged(nameof(CentreGestionnaire));
		}
	}
}
