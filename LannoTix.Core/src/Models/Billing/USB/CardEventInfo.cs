/*
 * Records a USB card event with the reader's card type, InfoPS and VitaleCard as they were at
 * creation; replacing them on the reader later leaves these Old values unchanged, while
 * CardReaderInfo still points to the live reader.
 */
using System;

namespace LannoTix.Core.Models.Billing.USB;

internal class CardEventInfo
{
	/// <summary>
	/// Constructor
	/// </summary>
	public CardEventInfo() { }

	/// <summary>
	/// Constructor
	/// </summary>
	public CardEventInfo(CardReaderInfo cardReaderInfo, UsbEventType usbEventType)
	{
		// cardReaderInfo must be non-null, since its members are read directly.
		Type = usbEventType;
		OldCardType = cardReaderInfo.CardType;
		OldInfoPS = cardReaderInfo.InfoPS;
		OldVitaleCard = cardReaderInfo.VitaleCard;
		DeviceName = cardReaderInfo.DeviceName;
		CardReaderInfo = cardReaderInfo;
	}

	public string DeviceName { get; }
	public UsbEventType Type { get; set; }
	public CardType OldCardType { get; }
	public FSVData.Physicians.InfoPS OldInfoPS { get; }
	public FSVData.Vitale.VitaleCard OldVitaleCard { get; }
	public CardReaderInfo CardReaderInfo { get; }
	public bool IsHandled { get; set; }
}
