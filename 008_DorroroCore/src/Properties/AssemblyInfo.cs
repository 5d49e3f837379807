using System.Runtime.CompilerServices;

// The tests drive the internal PROFIenergy and IO-Link parts directly.
[assembly: InternalsVisibleTo("Dorroro.Tests")]
