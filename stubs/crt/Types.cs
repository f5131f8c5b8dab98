// Replaces the C runtime's FILE: a GCHandle to the .NET stream it reads and writes, and the one
// character ungetc pushed back, plus one (0 for none).
internal struct _iobuf { public System.IntPtr Stream; public int Pushed; }
