/*
 * Groups the billing contracts: a signature provider exposing its certificate and algorithm,
 * data-mapping hooks run around serialization, and a page wrapper. A second namespace declares
 * services that watch USB card readers, read health cards and format invoices. Card and message
 * events flow from these services to their subscribers.
 */
using LannoTix.Core.Models.Billing.FSVData.Billing;
using LannoTix.Core.Models.Billing.FSVData.Physicians;
using LannoTix.Core.Models.Billing.FSVData.Vitale;
using LannoTix.Core.Models.Billing.USB;
using LannoTix.Core.Models.Billing;
using LannoTix.Core.Models.Dto;
using LannoTix.Core.Views.PagesBase;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Calnotia.Billing.Models;
using LannoTix.Core.Models.Db;

namespace LannoTix.Core.Interfaces.Billing
{
	public interface ISignatureProvider
	{
		string Sign(string data);
		string KeyInfoContent();
		X509Certificate2 Certificate { get; }
		string SignatureAlgorithm { get; }
	}

	public interface IDataMappingInfo
	{
		IReadOnlyList<int> IgnoreMapping { get; }

		short GroupIdOverride { get; }

		void OnBeforeSerialize();
	}

	public interface IContentPage
	{
		string Title { get; }
		PageBase Page { get; set; }

		Task OnAppearing();
	}
}

namespace LannoTix.Core.Interfaces.Billing.Services
{
	/// <summary>
	/// These declarations have no access modifier, so this interface and IVitaleService are
	/// internal to the assembly.
	/// </summary>
	interface IUsbMonitor
	{
		/// <summary>
		/// A ConcurrentBag is unordered and accepts concurrent additions, so callers must not rely
		/// on its enumeration order.
		/// </summary>
		ConcurrentBag<CardReaderInfo> CardReaderInfos { get; }
		void Initialize();
		event EventHandler<CardEventInfo> CardEvent;
		event EventHandler<MessageEventInfo> MessageEvent;
		void RefreshMonitor();
	}

	interface IVitaleService
	{
		ErrorCode ErrorCode { get; }
		bool IsFakeCps { get; }
		string LastMessage { get; }
		event EventHandler<string> MessageEvent;
		bool GetVitaleSerialNumber(string resource, out string serialNumber);
		bool IsVitaleCard(string resource);

		bool Load();
		/// <summary>
		/// The Try methods report success through the bool and fill the out value.
		/// </summary>
		bool TryFormatFacture(EntreeFormaterFacture formatInModel, out SortieFormaterFacture formatOutModel);
		bool TryReadPSCard(string codePorteur, string nomRessourceLecteur, out InfoPS infoPS);
		bool TryReadVitaleCard(string codePorteur, DateTime dateConsultation, out VitaleCard vitaleCard);
	}
}
