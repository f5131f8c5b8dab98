namespace pcu
{
	// Settings kept in the registry.
	internal struct CPCRegistry
	{
		internal enum ValueType { String, Binary, Dword }
	}
}
