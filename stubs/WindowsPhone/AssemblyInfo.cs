// Stand-in for the Windows Phone platform: lets the stand-in phone (stubs/Phone) drive the platform's internals.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Phone")]
