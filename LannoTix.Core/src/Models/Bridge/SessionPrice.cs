/*
 * Holds one session's pricing in cents, or, through the list constructor, the sum of several
 * sessions' prices with their latest date.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LannoTix.Core.Models.Bridge;

public class SessionPrice
{
	/// <summary>
	/// Default constructor
	/// </summary>
	public SessionPrice() { }

	/// <summary>
	/// Constructor to calculate total price of multiple sessions
	/// </summary>
	public SessionPrice(IList<SessionPrice> sessions)
	{
		// An empty list leaves every field at its default, Date included.
		if (!sessions.Any())
			return;

		foreach (SessionPrice session in sessions)
		{
			Total += session.Total;
			TravelPrice += session.TravelPrice;
			StandardPrice += session.StandardPrice;
			BonusPrice += session.BonusPrice;

			// Date starts at DateTime.MinValue, so the result is the latest date: sessions on the
			// 3rd and the 5th give the 5th. Type, Coefficient and the other descriptive fields are
			// not aggregated.
			if (Date < session.Date)
				Date = session.Date;
		}
	}

	public string Type { get; set; }
	public double Coefficient { get; set; }
	public double ExtraPrice { get; set; }
	public string TravelType { get; set; }
	public bool IsWeekend { get; set; }
	public bool IsAtNight { get; set; }
	public DateTime Date { get; set; }

	/// <summary>
	/// Total price in cents
	/// </summary>
	public int Total { get; set; }

	public int TravelPrice { get; set; }
	public int StandardPrice { get; set; }
	public int BonusPrice { get; set; }
	public string RefPs { get; set; }
	/// <summary>
	/// Converts cents to currency units, e.g. Total 2350 gives 23.5.
	/// </summary>
	public double TotalDouble => Total / 100d;
}
