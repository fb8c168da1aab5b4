using System.Runtime.CompilerServices;

// The drivers and CPU readers are internal; the tests reach them directly.
[assembly: InternalsVisibleTo("Tests")]
