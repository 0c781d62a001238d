// ReadNSF keeps the Notes session and the address book in static fields, as the plug-in does in its host:
// the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
