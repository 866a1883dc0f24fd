namespace Refit.Implementation {
    static partial class GeneratedLanmerio_Common {
        partial class LanmerioCommonPersonalCabinetIPersonalCabinetApi : global::Lanmerio.Common.PersonalCabinet.IPersonalCabinetApi
        {
            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.PersonalCabinet.DTO.TokenDto> global::Lanmerio.Common.PersonalCabinet.IPersonalCabinetApi.BindPhoneToEmail(string phoneToken80, string email, string password, string deviceId, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { phoneToken80, email, password, deviceId, cancellationToken};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.PersonalCabinet.DTO.TokenDto>)requestBuilder.BuildRestResultFuncForMethod("BindPhoneToEmail", new global::System.Type[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.PersonalCabinet.DTO.ProfileResponseDto> global::Lanmerio.Common.PersonalCabinet.IPersonalCabinetApi.GetProfile(string token80, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token80, cancellationToken};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.PersonalCabinet.DTO.ProfileResponseDto>)requestBuilder.BuildRestResultFuncForMethod("GetProfile", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.PersonalCabinet.DTO.SubscriptionsListDto> global::Lanmerio.Common.PersonalCabinet.IPersonalCabinetApi.GetSubscriptions(string token80, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token80, cancellationToken};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.PersonalCabinet.DTO.SubscriptionsListDto>)requestBuilder.BuildRestResultFuncForMethod("GetSubscriptions", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.PersonalCabinet.DTO.ProfileResponseDto> global::Lanmerio.Common.PersonalCabinet.IPersonalCabinetApi.UpdateProfile(global::Lanmerio.Common.PersonalCabinet.DTO.ProfileDto profileDto, string token80, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { profileDto, token80, cancellationToken};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.PersonalCabinet.DTO.ProfileResponseDto>)requestBuilder.BuildRestResultFuncForMethod("UpdateProfile", new global::System.Type[] { typeof(global::Lanmerio.Common.PersonalCabinet.DTO.ProfileDto), typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.PersonalCabinet.DTO.CreateNewAccountResponseDto> global::Lanmerio.Common.PersonalCabinet.IPersonalCabinetApi.CreateNewAccount(global::Lanmerio.Common.PersonalCabinet.DTO.ProfileDto profileDto, string token80, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { profileDto, token80, cancellationToken};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.PersonalCabinet.DTO.CreateNewAccountResponseDto>)requestBuilder.BuildRestResultFuncForMethod("CreateNewAccount", new global::System.Type[] { typeof(global::Lanmerio.Common.PersonalCabinet.DTO.ProfileDto), typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.PersonalCabinet.DTO.CheckPhoneDto> global::Lanmerio.Common.PersonalCabinet.IPersonalCabinetApi.CheckPhone(string token20, string phone, string deviceid, bool needHash, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token20, phone, deviceid, needHash, cancellationToken};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.PersonalCabinet.DTO.CheckPhoneDto>)requestBuilder.BuildRestResultFuncForMethod("CheckPhone", new global::System.Type[] { typeof(string), typeof(string), typeof(string), typeof(bool), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.PersonalCabinet.DTO.ValidateTokenDto> global::Lanmerio.Common.PersonalCabinet.IPersonalCabinetApi.ValidateToken(string token20, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token20, cancellationToken};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.PersonalCabinet.DTO.ValidateTokenDto>)requestBuilder.BuildRestResultFuncForMethod("ValidateToken", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.PersonalCabinet.DTO.BasePersonalCabinetResponseDto> global::Lanmerio.Common.PersonalCabinet.IPersonalCabinetApi.CheckAccount(string token80, global::Lanmerio.Common.PersonalCabinet.DTO.CheckAccountRequestDto dto, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token80, dto, cancellationToken};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.PersonalCabinet.DTO.BasePersonalCabinetResponseDto>)requestBuilder.BuildRestResultFuncForMethod("CheckAccount", new global::System.Type[] { typeof(string), typeof(global::Lanmerio.Common.PersonalCabinet.DTO.CheckAccountRequestDto), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.PersonalCabinet.DTO.BasePersonalCabinetResponseDto> global::Lanmerio.Common.PersonalCabinet.IPersonalCabinetApi.BeginVerifyPhone(string token80, string phone, bool needHash, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token80, phone, needHash, cancellationToken};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.PersonalCabinet.DTO.BasePersonalCabinetResponseDto>)requestBuilder.BuildRestResultFuncForMethod("BeginVerifyPhone", new global::System.Type[] { typeof(string), typeof(string), typeof(bool), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.PersonalCabinet.DTO.BasePersonalCabinetResponseDto> global::Lanmerio.Common.PersonalCabinet.IPersonalCabinetApi.VerifyPhone(string token80, string phone, string pin, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token80, phone, pin, cancellationToken};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.PersonalCabinet.DTO.BasePersonalCabinetResponseDto>)requestBuilder.BuildRestResultFuncForMethod("VerifyPhone", new global::System.Type[] { typeof(string), typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.PersonalCabinet.DTO.LogoutResponseDto> global::Lanmerio.Common.PersonalCabinet.IPersonalCabinetApi.Logout(string token80, bool forAll, string osType, string mobileType, string resolution)
            {
                var arguments = new object[] { token80, forAll, osType, mobileType, resolution};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.PersonalCabinet.DTO.LogoutResponseDto>)requestBuilder.BuildRestResultFuncForMethod("Logout", new global::System.Type[] { typeof(string), typeof(bool), typeof(string), typeof(string), typeof(string) })(Client, arguments));
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.PersonalCabinet.DTO.RecoverPasswordResponseDto> global::Lanmerio.Common.PersonalCabinet.IPersonalCabinetApi.RecoverPassword(string email)
            {
                var arguments = new object[] { email};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.PersonalCabinet.DTO.RecoverPasswordResponseDto>)requestBuilder.BuildRestResultFuncForMethod("RecoverPassword", new global::System.Type[] { typeof(string) })(Client, arguments));
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.PersonalCabinet.DTO.PasswordExistResponseDto> global::Lanmerio.Common.PersonalCabinet.IPersonalCabinetApi.PasswordExists(string token80)
            {
                var arguments = new object[] { token80};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.PersonalCabinet.DTO.PasswordExistResponseDto>)requestBuilder.BuildRestResultFuncForMethod("PasswordExists", new global::System.Type[] { typeof(string) })(Client, arguments));
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.PersonalCabinet.DTO.PasswordExistResponseDto> global::Lanmerio.Common.PersonalCabinet.IPersonalCabinetApi.ChangePassword(string token80, string oldPassword, string newPassword)
            {
                var arguments = new object[] { token80, oldPassword, newPassword};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.PersonalCabinet.DTO.PasswordExistResponseDto>)requestBuilder.BuildRestResultFuncForMethod("ChangePassword", new global::System.Type[] { typeof(string), typeof(string), typeof(string) })(Client, arguments));
            }
        }

        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute, global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Reflection.ObfuscationAttribute(Exclude=true), global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never), global::Lanmerio.CommonRefitInternalGenerated.PreserveAttribute]
        class LanmerioCommonProfileIFavoritesApi : global::Lanmerio.Common.Profile.IFavoritesApi
        {
            private readonly global::Refit.IRequestBuilder requestBuilder;
            
            public LanmerioCommonProfileIFavoritesApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder) {
                this.Client = client;
                this.requestBuilder = requestBuilder;
            }
            
            /// <inheritdoc />
            public global::System.Net.Http.HttpClient Client { get; }
            
            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.FavoritesDtos.AddDto> AddProduct(string cmdToken, global::Lanmerio.Common.Profile.FavoritesDtos.AddRequestDto body, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { cmdToken, body, cancellationToken};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.FavoritesDtos.AddDto>)requestBuilder.BuildRestResultFuncForMethod("AddProduct", new global::System.Type[] { typeof(string), typeof(global::Lanmerio.Common.Profile.FavoritesDtos.AddRequestDto), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.FavoritesDtos.DeleteDto> DeleteProduct(string cmdToken, global::Lanmerio.Common.Profile.FavoritesDtos.AddRequestDto body, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { cmdToken, body, cancellationToken};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.FavoritesDtos.DeleteDto>)requestBuilder.BuildRestResultFuncForMethod("DeleteProduct", new global::System.Type[] { typeof(string), typeof(global::Lanmerio.Common.Profile.FavoritesDtos.AddRequestDto), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.FavoriteProductsDto> Favorites(string cmdToken, global::Lanmerio.Common.Profile.FavoritesDtos.FavoritesRequestDto body, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { cmdToken, body, cancellationToken};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.FavoriteProductsDto>)requestBuilder.BuildRestResultFuncForMethod("Favorites", new global::System.Type[] { typeof(string), typeof(global::Lanmerio.Common.Profile.FavoritesDtos.FavoritesRequestDto), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.FavoritesDtos.FavoriteFieldsDto> FavoriteFields(string cmdToken, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { cmdToken, cancellationToken};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.FavoritesDtos.FavoriteFieldsDto>)requestBuilder.BuildRestResultFuncForMethod("FavoriteFields", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }
            
            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.FavoritesDtos.AddDto> global::Lanmerio.Common.Profile.IFavoritesApi.AddProduct(string cmdToken, global::Lanmerio.Common.Profile.FavoritesDtos.AddRequestDto body, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { cmdToken, body, cancellationToken};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.FavoritesDtos.AddDto>)requestBuilder.BuildRestResultFuncForMethod("AddProduct", new global::System.Type[] { typeof(string), typeof(global::Lanmerio.Common.Profile.FavoritesDtos.AddRequestDto), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.FavoritesDtos.DeleteDto> global::Lanmerio.Common.Profile.IFavoritesApi.DeleteProduct(string cmdToken, global::Lanmerio.Common.Profile.FavoritesDtos.AddRequestDto body, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { cmdToken, body, cancellationToken};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.FavoritesDtos.DeleteDto>)requestBuilder.BuildRestResultFuncForMethod("DeleteProduct", new global::System.Type[] { typeof(string), typeof(global::Lanmerio.Common.Profile.FavoritesDtos.AddRequestDto), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.FavoriteProductsDto> global::Lanmerio.Common.Profile.IFavoritesApi.Favorites(string cmdToken, global::Lanmerio.Common.Profile.FavoritesDtos.FavoritesRequestDto body, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { cmdToken, body, cancellationToken};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.FavoriteProductsDto>)requestBuilder.BuildRestResultFuncForMethod("Favorites", new global::System.Type[] { typeof(string), typeof(global::Lanmerio.Common.Profile.FavoritesDtos.FavoritesRequestDto), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.FavoritesDtos.FavoriteFieldsDto> global::Lanmerio.Common.Profile.IFavoritesApi.FavoriteFields(string cmdToken, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { cmdToken, cancellationToken};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.FavoritesDtos.FavoriteFieldsDto>)requestBuilder.BuildRestResultFuncForMethod("FavoriteFields", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }
        }

        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute, global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Reflection.ObfuscationAttribute(Exclude=true), global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never), global::Lanmerio.CommonRefitInternalGenerated.PreserveAttribute]
        class LanmerioCommonProfileGiftCardsInfrastructureIGiftCardsApi : global::Lanmerio.Common.Profile.GiftCards.Infrastructure.IGiftCardsApi
        {
            private readonly global::Refit.IRequestBuilder requestBuilder;
            
            public LanmerioCommonProfileGiftCardsInfrastructureIGiftCardsApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder) {
                this.Client = client;
                this.requestBuilder = requestBuilder;
            }
            
            /// <inheritdoc />
            public global::System.Net.Http.HttpClient Client { get; }
            
            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.GiftCards.Infrastructure.GiftCardDataDTO> GiftCardData(string accessToken, string number, string pin, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { accessToken, number, pin, cancellationToken};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.GiftCards.Infrastructure.GiftCardDataDTO>)requestBuilder.BuildRestResultFuncForMethod("GiftCardData", new global::System.Type[] { typeof(string), typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }
            
            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.GiftCards.Infrastructure.GiftCardDataDTO> global::Lanmerio.Common.Profile.GiftCards.Infrastructure.IGiftCardsApi.GiftCardData(string accessToken, string number, string pin, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { accessToken, number, pin, cancellationToken};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.GiftCards.Infrastructure.GiftCardDataDTO>)requestBuilder.BuildRestResultFuncForMethod("GiftCardData", new global::System.Type[] { typeof(string), typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }
        }

        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute, global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Reflection.ObfuscationAttribute(Exclude=true), global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never), global::Lanmerio.CommonRefitInternalGenerated.PreserveAttribute]
        class LanmerioCommonProfileOrdersServicesIOrderCancellationReasonsApi : global::Lanmerio.Common.Profile.Orders.Services.IOrderCancellationReasonsApi
        {
            private readonly global::Refit.IRequestBuilder requestBuilder;
            
            public LanmerioCommonProfileOrdersServicesIOrderCancellationReasonsApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder) {
                this.Client = client;
                this.requestBuilder = requestBuilder;
            }
            
            /// <inheritdoc />
            public global::System.Net.Http.HttpClient Client { get; }
            
            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.Orders.Dto.PossibleOrderCancellationReasonsDto> GetOrderCancellationReasonsAsync(global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { cancellationToken};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.Orders.Dto.PossibleOrderCancellationReasonsDto>)requestBuilder.BuildRestResultFuncForMethod("GetOrderCancellationReasonsAsync", new global::System.Type[] { typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }
            
            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.Orders.Dto.PossibleOrderCancellationReasonsDto> global::Lanmerio.Common.Profile.Orders.Services.IOrderCancellationReasonsApi.GetOrderCancellationReasonsAsync(global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { cancellationToken};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.Orders.Dto.PossibleOrderCancellationReasonsDto>)requestBuilder.BuildRestResultFuncForMethod("GetOrderCancellationReasonsAsync", new global::System.Type[] { typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }
        }

        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute, global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Reflection.ObfuscationAttribute(Exclude=true), global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never), global::Lanmerio.CommonRefitInternalGenerated.PreserveAttribute]
        partial class LanmerioCommonProfileOrdersServicesIOrdersApi : global::Lanmerio.Common.Profile.Orders.Services.IOrdersApi
        {
            private readonly global::Refit.IRequestBuilder requestBuilder;
            
            public LanmerioCommonProfileOrdersServicesIOrdersApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder) {
                this.Client = client;
                this.requestBuilder = requestBuilder;
            }
            
            /// <inheritdoc />
            public global::System.Net.Http.HttpClient Client { get; }
            
            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.Orders.Dto.OrdersDto> GetOrdersAsync(string token, int page, int perPage, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, page, perPage, cancellationToken};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.Orders.Dto.OrdersDto>)requestBuilder.BuildRestResultFuncForMethod("GetOrdersAsync", new global::System.Type[] { typeof(string), typeof(int), typeof(int), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.Orders.Dto.OrderApiDto> GetOrderAsync(string token, string orderId, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, orderId, cancellationToken};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.Orders.Dto.OrderApiDto>)requestBuilder.BuildRestResultFuncForMethod("GetOrderAsync", new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<object> RepeatOrderAsync(string token, int orderId, global::Lanmerio.Common.Ecom.DTO.RepeatCartRequest merchantId, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, orderId, merchantId, cancellationToken};
                return ((global::System.Threading.Tasks.Task<object>)requestBuilder.BuildRestResultFuncForMethod("RepeatOrderAsync", new global::System.Type[] { typeof(string), typeof(int), typeof(global::Lanmerio.Common.Ecom.DTO.RepeatCartRequest), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<object> UpdateOrderAsync(string token, int orderId, global::Lanmerio.Common.Ecom.DTO.UpdateCartRequest request, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, orderId, request, cancellationToken};
                return ((global::System.Threading.Tasks.Task<object>)requestBuilder.BuildRestResultFuncForMethod("UpdateOrderAsync", new global::System.Type[] { typeof(string), typeof(int), typeof(global::Lanmerio.Common.Ecom.DTO.UpdateCartRequest), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.Orders.Dto.OrderCancellationResponseDto> CancelOrderAsync(string token, int orderId, global::Lanmerio.Common.Profile.Orders.Dto.OrderCancellationRequestDto request, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, orderId, request, cancellationToken};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.Orders.Dto.OrderCancellationResponseDto>)requestBuilder.BuildRestResultFuncForMethod("CancelOrderAsync", new global::System.Type[] { typeof(string), typeof(int), typeof(global::Lanmerio.Common.Profile.Orders.Dto.OrderCancellationRequestDto), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }
            
            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.Orders.Dto.OrdersDto> global::Lanmerio.Common.Profile.Orders.Services.IOrdersApi.GetOrdersAsync(string token, int page, int perPage, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, page, perPage, cancellationToken};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.Orders.Dto.OrdersDto>)requestBuilder.BuildRestResultFuncForMethod("GetOrdersAsync", new global::System.Type[] { typeof(string), typeof(int), typeof(int), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.Orders.Dto.OrderApiDto> global::Lanmerio.Common.Profile.Orders.Services.IOrdersApi.GetOrderAsync(string token, string orderId, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, orderId, cancellationToken};
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Profile.Orders.Dto.OrderApiDto>)requestBuilder.BuildRestResultFuncForMethod("GetOrderAsync", new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<object> global::Lanmerio.Common.Profile.Orders.Services.IOrdersApi.RepeatOrderAsync(string token, int orderId, global::Lanmerio.Common.Ecom.DTO.RepeatCartRequest merchantId, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, orderId, merchantId, cancellationToken};
                return ((global::System.Threading.Tasks.Task<object>)requestBuilder.BuildRestResultFuncForMethod("RepeatOrderAsync", new global::System.Type[] { typeof(string), typeof(int), typeof(global::Lanmerio.Common.Ecom.DTO.RepeatCartRequest), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<object> global::Lanmerio.Common.Profile.Orders.Services.IOrdersApi.UpdateOrderAsync(string token, int orderId, global::Lanmerio.Common.Ecom.DTO.UpdateCartRequest request, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, orderId, request, cancellationToken};
                return ((global::System.Threading.Tasks.Task<object>)requestBuilder.BuildRestResultFuncForMethod("UpdateOrderAsync", new global::System.Type[] { typeof(string), typeof(int), typeof(global::Lanmerio.Common.Ecom.DTO.UpdateCartRequest), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }
        }
    }
}
