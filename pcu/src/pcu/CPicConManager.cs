namespace pcu
{
	// Picture-control processing; Enabled is 1 when on.
	internal struct CPicConManager { public int Enabled; }
}
