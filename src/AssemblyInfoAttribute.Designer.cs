namespace App.GsClient {
	
			internal class AssemblyInfoAttribute : global::System.Attribute {
				public AssemblyInfoAttribute(string str) {
				}
			}
}
