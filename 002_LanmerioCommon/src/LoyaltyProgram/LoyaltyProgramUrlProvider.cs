/*
 * Maps each deployment environment to the base address of the loyalty service. Production and Dev
 * each have their own host, while DevOps, Test and all fifteen Stage values share one test host.
 */
using System;
using Lanmerio.Common.Networking;
using Environment = Lanmerio.Common.Networking.Environment;

namespace Lanmerio.Common.LoyaltyProgram;

public class LoyaltyProgramUrlProvider : IEnvironmentBaseUrlProvider
{
	/// <summary>
	/// An environment value without an arm here, including any member added to the enum later,
	/// throws NotSupportedException at call time rather than failing at compile time.
	/// </summary>
	public string BaseUrlForEnvironment(Environment env) =>
		env switch
		{
			Environment.Production => "https://mobile.shop.example/loyalty",
			Environment.DevOps =>  "https://test-mobile.delivery.shop.example/loyalty",
			Environment.Test => "https://test-mobile.delivery.shop.example/loyalty",
			Environment.Dev => "https://epromo.delivery.shop.example/loyalty",
			Environment.Stage_1 => "https://test-mobile.delivery.shop.example/loyalty",
			Environment.Stage_2 => "https://test-mobile.delivery.shop.example/loyalty",
			Environment.Stage_3 => "https://test-mobile.delivery.shop.example/loyalty",
			Environment.Stage_4 => "https://test-mobile.delivery.shop.example/loyalty",
			Environment.Stage_5 => "https://test-mobile.delivery.shop.example/loyalty",
			Environment.Stage_6 => "https://test-mobile.delivery.shop.example/loyalty",
			Environment.Stage_7 => "https://test-mobile.delivery.shop.example/loyalty",
			Environment.Stage_8 => "https://test-mobile.delivery.shop.example/loyalty",
			Environment.Stage_9 => "https://test-mobile.delivery.shop.example/loyalty",
			Environment.Stage_10 => "https://test-mobile.delivery.shop.example/loyalty",
			Environment.Stage_11 => "https://test-mobile.delivery.shop.example/loyalty",
			Environment.Stage_12 => "https://test-mobile.delivery.shop.example/loyalty",
			Environment.Stage_13 => "https://test-mobile.delivery.shop.example/loyalty",
			Environment.Stage_14 => "https://test-mobile.delivery.shop.example/loyalty",
			Environment.Stage_15 => "https://test-mobile.delivery.shop.example/loyalty",
			_ => throw new NotSupportedException()
		};
}
