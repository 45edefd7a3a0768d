namespace App.GsClient {
	
			internal class GsServiceResolver : 
				Util.Cyan.CyanServiceResolver  {
				public GsServiceResolver(GsApplication application)
						 : 
						base(application) {
					
				}
				
				protected override object ResolveImpl(string interfaceType) {
					if ((interfaceType == typeof(GSClient.IGsService).Name)) {
						var toReturn = GsService.Instance;
						if ((toReturn == null)) {
							throw new System.InvalidOperationException(string.Format(StringResources.GetString(1), interfaceType));
						}
						return toReturn;
					}
					if ((interfaceType == typeof(GSClient.IFileManagerService).Name)) {
						return new FileManagerService();
					}
					if ((interfaceType == typeof(GSClient.IFileOperationService).Name)) {
						return new FileOperationService();
					}
					if ((interfaceType == typeof(GSClient.IPriviligedExecutorService).Name)) {
						return new PrivilegedExecutorService();
					}
					return base.ResolveImpl(interfaceType);
				}
			}
		}
