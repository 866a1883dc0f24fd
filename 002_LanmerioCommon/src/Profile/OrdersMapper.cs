/*
 * Converts order DTOs from the ecom orders API into UI models. There are three mappers: an order
 * list, a single last-order summary, and a full order detail. Each reads only the first delivery
 * of an order. Missing numeric DTO values become fixed defaults rather than staying null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Profile.Orders.Dto;
using Lanmerio.Common.Profile.Orders.Enums;
using Lanmerio.Common.Profile.Orders.Models;

namespace Lanmerio.Common.Profile
{
    public static class OrdersMapper
    {
        /// <summary>
        /// Returns an empty LinkedList when either `orders` or its Orders collection is null.
        /// Otherwise it returns one OrderListModel per order, in source order. Deliveries and Shop
        /// are read without null checks, so each order must carry them.
        /// </summary>
        public static LinkedList<OrderListModel> ToModel(OrdersDto? orders)
        {
            // With no delivery, DeliveryDate becomes DateTime.MinValue, DeliveryTime and
            // DeliveryAddress become empty, Qty becomes 0, DeliveryMethod becomes BySelf and
            // Products becomes an empty list. Qty counts product lines, not units: two products
            // with Qty 3 and 1 give Qty 2. Nullable Id, Price and DeliveryPrice fall back to 0.
            return orders?.Orders != null ? new LinkedList<OrderListModel>(orders.Orders.Select(order => new OrderListModel
            {
                CreatedAt = order.CreatedAt,
                DeliveryDate = order.Deliveries.FirstOrDefault()?.DeliveryDate ?? DateTime.MinValue,
                DeliveryTime = order.Deliveries.FirstOrDefault()?.DeliveryTime ?? string.Empty,
                DeliveryAddress = order.Deliveries.FirstOrDefault()?.AddressInfo.Address ?? string.Empty,
                DeliveryPrice = order.DeliveryPrice ?? 0,
                Id = order.Id ?? 0,
                Number = order.Number,
                Price = order.Price ?? 0,
                Qty = order.Deliveries.FirstOrDefault()?.Products.Count ?? 0,
                Status = order.CustomerStatus,
                AwaitingPayment = order.AwaitingPayment,
                PaymentUrl = order.PaymentUrl,
                DeliveryMethod = order.Deliveries.FirstOrDefault()?.DeliveryMethod ?? DeliveryMethod.BySelf,
                Products = order.Deliveries.FirstOrDefault()?.Products.Select(c => new ProductModel
                {
                    ImageId = c.Image, 
                    Code = c.Code,
                    SelectedModifications = CartItemDtoMapper.Map(c.SelectedModifications, c.Modifications),
                    Price = c.Price ?? 0, 
                    Qty = c.Qty ?? 0,
                    QtyInit = c.QtyInit ?? 0,
                    ItemId = c.ItemId ?? 0,
                    SourceItemId = c.SourceItemId,
                    DestItemId = c.DestItemId,
                }).ToList() ?? new List<ProductModel>(),
                StoreName = order.Shop.Name,
                StoreAddress = order.Shop.Address,
                PickupPointDescription = order.Shop.PickupDescription ?? string.Empty,
                PickupPointImageUrls = order.Shop.PickupPhotoUrls ?? new List<String>(),
                CollectOrder = order.Shop.CollectOrder
            })) : new LinkedList<OrderListModel>();
        }

        /// <summary>
        /// Maps one order like the list mapper, but it leaves DeliveryAddress, StoreAddress and
        /// each product's SelectedModifications unset. Deliveries and Shop must be present, since
        /// they are read without null checks.
        /// </summary>
        public static OrderListModel ToLastOrderModel(OrderDto order)
        {
            var orderToReturn = new OrderListModel
            {
                CreatedAt = order.CreatedAt,
                DeliveryDate = order.Deliveries.FirstOrDefault()?.DeliveryDate ?? DateTime.MinValue,
                DeliveryTime = order.Deliveries.FirstOrDefault()?.DeliveryTime ?? string.Empty,
                DeliveryPrice = order.DeliveryPrice ?? 0,
                Id = order.Id ?? 0,
                Number = order.Number,
                Price = order.Price ?? 0,
                Qty = order.Deliveries.FirstOrDefault()?.Products.Count ?? 0,
                Status = order.CustomerStatus,
                AwaitingPayment = order.AwaitingPayment,
                PaymentUrl = order.PaymentUrl,
                DeliveryMethod = order.Deliveries.FirstOrDefault()?.DeliveryMethod ?? DeliveryMethod.BySelf,
                Products = order.Deliveries.FirstOrDefault()?.Products.Select(c => new ProductModel
                {
                    ImageId = c.Image, 
                    Code = c.Code,
                    Price = c.Price ?? 0,
                    Qty = c.Qty ?? 0,
                    QtyInit = c.QtyInit ?? 0,
                    ItemId = c.ItemId ?? 0,
                    SourceItemId = c.SourceItemId,
                    DestItemId = c.DestItemId,
                }).ToList() ?? new List<ProductModel>(),
                StoreName = order.Shop.Name,
                PickupPointDescription = order.Shop.PickupDescription ?? string.Empty,
                PickupPointImageUrls = order.Shop.PickupPhotoUrls ?? new List<String>(),
                CollectOrder = order.Shop.CollectOrder
            };

            return orderToReturn;
        }

        /// <summary>
        /// Builds the order detail model. Instead of null, it returns a default-constructed
        /// OrderModel when the response has no order or the order has no delivery.
        /// </summary>
        public static OrderModel ToModel(OrderApiDto orderApi)
        {
            // This blank instance is what both early returns hand back, so callers receive the
            // OrderModel's own default values in those cases.
            var orderToReturn = new OrderModel();
            var orderDto = orderApi.Order;
            if (orderDto == null)
                return orderToReturn;

            // Only the first delivery is mapped into the detail, and any further deliveries are
            // ignored.
            var delivery = orderDto.Deliveries.FirstOrDefault();
            if (delivery == null)
                return orderToReturn;
            
            // AddressInfo is dereferenced field by field below without a null check, so a delivery
            // must carry it.
            var addressInfo = delivery.AddressInfo;
            // The defaults here differ from the list mappers. A missing Id becomes -1 instead of
            // 0, and a missing QtyInit becomes 1 instead of 0. PriceInit, Weight and
            // ProductTypeIsPerKilo fall back to 0, 0 and false. Missing GeoLat and GeoLon become
            // 0. PaymentMethod comes from the first payment, or Online when there is none.
            // SelfPickupPointInfo stays null when the DTO has none. Shop and delivery Products are
            // read without null checks.
            orderToReturn = new OrderModel
            {
                Id = orderDto.Id ?? -1,
                CreatedAt = orderDto.CreatedAt,
                Number = orderDto.Number,
                Status = orderDto.CustomerStatus,
                IsAdult = orderDto.IsAdult,
                AwaitingPayment = orderDto.AwaitingPayment,
                PaymentUrl = orderDto.PaymentUrl,
                SelfPickupPointInfo = orderDto.selfPickupPointInfo == null? null : new SelfPickupPointInfoModel()
                {
                    Position = orderDto.selfPickupPointInfo.Position,
                    Description = orderDto.selfPickupPointInfo.Description,
                    ImageId = orderDto.selfPickupPointInfo.ImageId
                },
                Shop = new ShopInfoModel
                {
                    Address = orderDto.Shop.Address,
                    Name = orderDto.Shop.Name,
                    PickupDescription = orderDto.Shop.PickupDescription ?? string.Empty,
                    PickupPhotoUrls = orderDto.Shop.PickupPhotoUrls ?? new List<String>(),
                    CollectOrder = orderDto.Shop.CollectOrder
                },
                Delivery = new DeliveryInfoModel
                {
                    DeliveryDate = delivery.DeliveryDate,
                    DeliveryMethod = delivery.DeliveryMethod,
                    DeliveryTime = delivery.DeliveryTime,
                    Address = addressInfo.Address,
                    Area = addressInfo.Area,
                    Block = addressInfo.Block,
                    City = addressInfo.City,
                    Flat = addressInfo.Flat,
                    Floor = addressInfo.Floor,
                    GeoLat = addressInfo.GeoLat ?? 0,
                    GeoLon = addressInfo.GeoLon ?? 0,
                    House = addressInfo.House,
                    Porch = addressInfo.Porch,
                    Region = addressInfo.Region,
                    Street = addressInfo.Street,
                    Products = delivery.Products.Select(c => new ProductModel
                    {
                        ImageId = c.Image, 
                        Name = c.Name,
                        Price = c.Price ?? 0, 
                        PriceInit = c.PriceInit ?? 0, 
                        Qty = c.Qty ?? 0,
                        QtyInit = c.QtyInit ?? 1, 
                        Weight = c.Weight ?? 0, 
                        ProductTypeIsPerKilo = c.ProductTypeIsPerKilo ?? false, 
                        Code = c.Code,
                        SelectedModifications = CartItemDtoMapper.Map(c.SelectedModifications, c.Modifications),
                        ItemId = c.ItemId ?? 0,
                        SourceItemId = c.SourceItemId,
                        DestItemId = c.DestItemId,
                    }).ToList()
                },
                PaymentMethod = orderDto.Payments.FirstOrDefault()?.PaymentMethod ?? PaymentMethod.Online,
                IsCancellationPossible = orderDto.IsCancellationPossible,
                DeliveryPrice = orderDto.DeliveryPrice ?? 0,
                UsedPoints = orderDto.UsedPoints ?? 0,
                Price = orderDto.Price ?? 0,
                ProductsOnlyPrice =  orderDto.ProductsOnlyPrice,
            };

            return orderToReturn;
        }
    }
}
