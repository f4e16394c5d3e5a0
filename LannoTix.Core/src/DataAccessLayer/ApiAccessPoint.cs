/*
 * Lists the API access points Error, Contact and Account, numbered from 0.
 */
namespace LannoTix.Core.DataAccessLayer;

public enum ApiAccessPoint
{
	Error,
	Contact,
	Account,
}
