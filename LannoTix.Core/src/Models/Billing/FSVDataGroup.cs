/*
 * Carries one data group's Id, Size, bytes as an array and as an IEnumerable, and a list of
 * property names.
 */
using System.Collections.Generic;

namespace LannoTix.Core.Models.Billing;

internal class FSVDataGroup
{
	public short Id { get; set; }
	public int Size { get; set; }
	public byte[] Data { get; set; }
	public List<string> Properties { get; set; }
	public IEnumerable<byte> DataTemp { get; set; }
}
