/*
 * Checks placing, rejecting and listing orders. PlaceOrder posts an order built from detail items
 * and reads the new order's ID back from the database, while Orders turns a list endpoint's answer
 * into IDs. Tests then move orders between states, through the RejectOrder endpoint or by updating
 * ORDERS directly, and check which lists each order appears in. Fresh users and areas keep each
 * test's orders apart from rows left by other tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalmeRex.PathLab.DTO;
using Xunit;
using static CalmeRex.PathLab.Tests.ServiceFixture;

namespace CalmeRex.PathLab.Tests
{
    [Collection("Service")]
    public class OrderTests
    {
        /// <summary>
        /// The order total is the sum of the item amounts, so 999.50 and 150 give 1149.50; the
        /// address and COD payment are fixed.
        /// </summary>
        private static int PlaceOrder(int user, int area, params OrderDetail[] items)
        {
            OrderResponseObject response = Post<OrderResponseObject>("PlaceOrder", new OrderRequestObject(ApiUser, ApiKey, IP)
            {
                Order = new Order
                {
                    OrderAmount = items.Sum(i => i.Amount), User = new User { ID = user }, Area = new Area { ID = area },
                    Address1 = "12 MG Road", PaymentMode = "COD", OrderDetails = items.ToList()
                }
            });
            Assert.Equal(0, response.ResponseCode);
            // The highest ORDERS ID is taken as the order just placed, which holds because the
            // collection's tests run one at a time and nothing else inserts orders between the
            // post and this query.
            return Convert.ToInt32(Scalar("SELECT MAX(ID) FROM ORDERS"));
        }

        private static List<long> Orders(string path)
        {
            OrderResponseObject response = Get<OrderResponseObject>(path + "/" + Account);
            // A non-zero code gives an empty list, so Contains and DoesNotContain still work when
            // the endpoint finds no orders.
            return response.ResponseCode == 0 ? response.Orders.Select(o => o.ID).ToList() : new List<long>();
        }

        [Fact]
        public void PlaceOrder_StoresTheOrderAndItsItems()
        {
            int order = PlaceOrder(AddUser(), 0, new OrderDetail { ID = 3, IsPackage = true, Amount = 999.50m }, new OrderDetail { ID = 7, IsPackage = false, Amount = 150 });

            Assert.Equal(1149.50m, Convert.ToDecimal(Scalar("SELECT ORDERAMOUNT FROM ORDERS WHERE ID=" + order)));
            // Each item is stored with its item ID, a package flag of 1 or 0, and its own amount.
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM ORDERDETAILS WHERE ORDERID=" + order + " AND ITEMID=3 AND ISPACKAGE=1 AND AMOUNT=999.5")));
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM ORDERDETAILS WHERE ORDERID=" + order + " AND ITEMID=7 AND ISPACKAGE=0 AND AMOUNT=150")));
        }

        [Fact]
        public void RejectOrder_MovesTheOrderFromPendingToRejected()
        {
            int order = PlaceOrder(AddUser(), 0, new OrderDetail { ID = 3, IsPackage = true, Amount = 500 });
            // The order must first be listed as pending, so the later checks show a move rather
            // than an order that never was pending.
            Assert.Contains(order, Orders("GetAllPendingOrders"));

            OrderResponseObject response = Post<OrderResponseObject>("RejectOrder", new OrderRequestObject(ApiUser, ApiKey, IP) { Order = new Order { ID = order } });

            Assert.Equal(0, response.ResponseCode);
            Assert.Contains(order, Orders("GetAllRejectedOrders"));
            Assert.DoesNotContain(order, Orders("GetAllPendingOrders"));
        }

        [Fact]
        public void GetAllOrdersByUser_AnswersTheUsersOrdersNotRejected()
        {
            int user = AddUser();
            int kept = PlaceOrder(user, 0, new OrderDetail { ID = 3, IsPackage = true, Amount = 500 });
            int rejected = PlaceOrder(user, 0, new OrderDetail { ID = 3, IsPackage = true, Amount = 500 });
            // The reject response is not checked here, because the RejectOrder test covers it.
            Post<OrderResponseObject>("RejectOrder", new OrderRequestObject(ApiUser, ApiKey, IP) { Order = new Order { ID = rejected } });

            OrderResponseObject response = Get<OrderResponseObject>("GetAllOrdersByUser/" + Account + "/" + user);

            Assert.Equal(new long[] { kept }, response.Orders.Select(o => o.ID));
            // Listed orders carry their user's details, and the name is the one AddUser stores.
            Assert.Equal("Ravi", response.Orders[0].User.Name);
        }

        [Fact]
        public void GetAllCompletedOrders_AnswersCompletedOrdersOnly()
        {
            int user = AddUser();
            int completed = PlaceOrder(user, 0, new OrderDetail { ID = 3, IsPackage = true, Amount = 500 });
            int pending = PlaceOrder(user, 0, new OrderDetail { ID = 3, IsPackage = true, Amount = 500 });
            // Completion is set straight in the table; Scalar's null result for an UPDATE is
            // ignored.
            Scalar("UPDATE ORDERS SET ISORDERCOMPLETED=1 WHERE ID=" + completed);

            Assert.Contains(completed, Orders("GetAllCompletedOrders"));
            Assert.DoesNotContain(pending, Orders("GetAllCompletedOrders"));
        }

        [Fact]
        public void GetOrderByID_AnswersTheOrderWithPackageAndTestItems()
        {
            int order = PlaceOrder(AddUser(), 0, new OrderDetail { ID = 3, IsPackage = true, Amount = 500 }, new OrderDetail { ID = 7, IsPackage = false, Amount = 150 });

            OrderResponseObject response = Get<OrderResponseObject>("GetOrderByID/" + Account + "/" + order);

            Assert.Equal(0, response.ResponseCode);
            // A package item's ID comes back as Package.ID, and a test item's ID as Test.ID with
            // Package left null, so IsPackage decides which one is filled.
            Assert.Equal(3, response.Order.OrderDetails.Single(d => d.IsPackage).Package.ID);
            OrderDetail test = response.Order.OrderDetails.Single(d => !d.IsPackage);
            Assert.Equal(7, test.Test.ID);
            Assert.Null(test.Package);
        }

        [Fact]
        public void GetOrdersByArea_AnswersTheAreasOrders()
        {
            int area = Insert("INSERT INTO AREAS(DISTRICTID, AREANAME) VALUES(5, 'Park Street')");
            int inArea = PlaceOrder(AddUser(), area, new OrderDetail { ID = 3, IsPackage = true, Amount = 500 });
            // A second area in the same district gets its own order, so the answer must filter by
            // area and not by district.
            PlaceOrder(AddUser(), Insert("INSERT INTO AREAS(DISTRICTID, AREANAME) VALUES(5, 'Esplanade')"), new OrderDetail { ID = 3, IsPackage = true, Amount = 500 });

            OrderResponseObject response = Get<OrderResponseObject>("GetOrdersByArea/" + Account + "/" + area);

            Assert.Equal(new long[] { inArea }, response.Orders.Select(o => o.ID));
            // Listed orders carry their area's name.
            Assert.Equal("Park Street", response.Orders[0].Area.AreaName);
        }
    }
}
