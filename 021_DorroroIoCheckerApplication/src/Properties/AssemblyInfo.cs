using System.Runtime.CompilerServices;

// The tests drive the internal PG/PC checker of the OMS IO check directly.
[assembly: InternalsVisibleTo("Dorroro.Tests")]
