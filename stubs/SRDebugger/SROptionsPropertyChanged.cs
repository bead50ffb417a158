// Stand-in for SRDebugger (the in-game debug panel): the delegate SROptions raises.
public delegate void SROptionsPropertyChanged(object sender, string propertyName);
