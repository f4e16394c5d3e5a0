/*
 * Describes a diagnostic as a single code or an inclusive code range, with text, an optional
 * solution and a position; the constructor chosen decides IsRange and EndCode, and only Details
 * can change afterwards.
 */
namespace LannoTix.Core.Models.Billing;

internal class ErrorCode
{
	public ErrorCode() { }

	/// <summary>
	/// Diagnostic-only form: Code is fixed at 1, IsRange stays false and EndCode stays 0.
	/// </summary>
	public ErrorCode(string diagnostic)
	{
		Code = 1;
		Diagnostic = diagnostic;
	}

	/// <summary>
	/// Marks IsRange with no EndCode given, so EndCode equals code.
	/// </summary>
	public ErrorCode(ushort code, string diagnostic, int index = 0)
	{
		Code = code;
		EndCode = code;
		Diagnostic = diagnostic;
		IsRange = true;
		Index = index;
	}

	/// <summary>
	/// Single code with a solution: IsRange stays false and EndCode stays 0.
	/// </summary>
	public ErrorCode(ushort code, string diagnostic, string solution, int index = 0)
	{
		Code = code;
		Diagnostic = diagnostic;
		Solution = solution;
		Index = index;
	}

	public ErrorCode(ushort code, ushort endCode, string diagnostic, string solution)
	{
		Code = code;
		EndCode = endCode;
		IsRange = true;

		Diagnostic = diagnostic;
		Solution = solution;
	}

	public bool IsRange { get; }

	public int Index { get; }

	public ushort Code { get; }

	public ushort EndCode { get; }

	public string Diagnostic { get; }

	public string Details { get; set; }

	public string Solution { get; }
}
