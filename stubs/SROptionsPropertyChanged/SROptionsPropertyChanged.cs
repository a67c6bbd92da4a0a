// Stand-in for SRDebugger's SROptionsPropertyChanged delegate (the debug panel that listens to it is not here).
public delegate void SROptionsPropertyChanged(object sender, string propertyName);
