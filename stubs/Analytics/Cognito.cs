// Stands in for Amazon Cognito Identity credentials (AWSSDK.CognitoIdentity), which no registry
// serves: it writes what it is given to standard error and keeps it; no identity is fetched.
using System;

namespace Amazon.CognitoIdentity
{
	public class CognitoAWSCredentials
	{
		public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
		{
			this.IdentityPoolId = identityPoolId;
			this.Region = region;
			Console.Error.WriteLine("CognitoAWSCredentials {0} {1}", identityPoolId, region?.SystemName);
		}

		public string IdentityPoolId { get; }
		public RegionEndpoint Region { get; }
	}
}
