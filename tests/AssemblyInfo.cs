using Xunit;

// One test at a time: Mono's GDI+ (libgdiplus, cairo, fontconfig) and WinForms are not safe to use from
// several threads at once, and the display fixture sets DISPLAY while others would read the environment.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
