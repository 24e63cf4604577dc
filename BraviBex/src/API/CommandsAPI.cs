/*
 * Lists tariffs from whichever shell backend the settings select: a Gizmo web API, a LanGame API,
 * or an ASTA MySQL database. The constructor copies connection settings from an
 * EvriLin.Model.Property once, and each call then builds a fresh client from those copies.
 * GetProductListUser resolves the tariff a single machine is using, and GetProductAll lists every
 * tariff the backend offers. Each backend call runs inside the switch on AdminConfirmType. A type
 * with no case returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BraviBex.API
{
    public class CommandsAPI
    {
        public static CommandsAPI command;

        public EvriLin.Model.Property.APIType AdminConfirmType { get; set; }
        public string ShellIpAddress { get; set; }
        public string ShellLogin { get; set; }
        public string ShellPassword { get; set; }
        public string ShellDBName { get; set; }
        public string ShellDBType { get; set; }

        /// <summary>
        /// Snapshots the settings at construction, so later changes to the Property are not seen by
        /// this instance.
        /// </summary>
        public CommandsAPI(EvriLin.Model.Property property)
        {
            this.AdminConfirmType = property.AdminConfirmType;
            // A positive port is appended to the host: ShellHost "srv" with ShellPort 8080 gives
            // "srv:8080". A port of zero or below leaves the bare host, and the client library
            // then picks its own default.
            if (property.ShellPort > 0)
            {
                this.ShellIpAddress = property.ShellHost + ":" + property.ShellPort.ToString();
            }
            else
            {
                this.ShellIpAddress = property.ShellHost;
            }
            this.ShellLogin = property.ShellLogin;
            this.ShellPassword = property.ShellPassword;
            this.ShellDBName = property.ShellDBName;
            this.ShellDBType = property.ShellDBType;
        }

        /// <summary>
        /// Returns the tariff names active for one machine, or an empty list when nothing matches
        /// or the type has no case. Gizmo identifies the machine by mac, LanGame by description,
        /// and ASTA by mac again.
        /// </summary>
        public async Task<List<string>> GetProductListUser(string mac, string description)
        {
            List<string> tarifs = new List<string> { };

            switch (this.AdminConfirmType)
            {
                case EvriLin.Model.Property.APIType.api_gizmo:
                    GizmoAPI gizmoAPIClient = new GizmoAPI(this.ShellIpAddress, this.ShellLogin, this.ShellPassword);
                    int hostId = await gizmoAPIClient.GetHostId(mac);
                    // A result of 0 means "not found" at each Gizmo step, so host 0 or user 0
                    // stops the chain and leaves the list empty.
                    if(hostId != 0)
                    {
                        int userId = await gizmoAPIClient.GetUserSessionsActive(hostId);
                        if(userId != 0)
                        {
                            tarifs = await gizmoAPIClient.GetProductTime(userId);
                        }
                    }
                    break;

                case EvriLin.Model.Property.APIType.api_langame:
                    LanGameAPI lanGameAPIClient = new LanGameAPI(this.ShellIpAddress, this.ShellPassword);   //this.ShellPassword - х ключ
                    // The description looks like "guestId:sessionId"; with no colon the session id
                    // stays 0.
                    var guest = description.Split(':');

                    // A part that fails to parse becomes 0. For "12:x" the guest id is 12 and the
                    // session id is 0.
                    int.TryParse(guest[0], out int guest_id);
                    int.TryParse(guest.Length > 1 ? guest[1] : "", out int sesionID);

                    // Requests sessions with the argument 1 through 9. On the first exact guest
                    // and session match it records the packet, and setting i to 10 together with
                    // break leaves both loops. At most one tariff is added.
                    for (int i = 1; i < 10; i++)
                    {
                        List<BraviBex.Model.GuestSessionsResponse> guestSessionsResponseList = await lanGameAPIClient.GetGuestSessionsResponse(i);
                        foreach (var item in guestSessionsResponseList)
                        {
                            if (item.guest_id == guest_id && item.id == sesionID)
                            {
                                tarifs.Add(item.packet.ToString());
                                await MyLog.AddLog.InsertAsync("Найденый тариф: " + item.packet.ToString(), "GetProductListUser");
                                i = 10;
                                break;
                            }
                        }
                    }
                    break;

                case EvriLin.Model.Property.APIType.api_asta:
                    MySqlExchange mySql = new MySqlExchange();
                    // Connect is outside the try, so a failed connection throws straight out and
                    // Disconnect is not called on it.
                    await mySql.Connect(ShellIpAddress, ShellLogin, ShellPassword, ShellDBName);
                    try
                    {
                        tarifs = await mySql.GetCurentTarif(mac);
                    }
                    finally
                    {
                        // The finally block closes the connection even when the query throws.
                        await mySql.Disconnect();
                    }
                    break;
            }
            return tarifs;
        }


        /// <summary>
        /// Returns every offered tariff as view models for display. The second constructor argument
        /// carries the LanGame id and is empty for the other backends.
        /// </summary>
        public async Task<List<ViewModels.TarifViewModel>> GetProductAll()
        {
            List<ViewModels.TarifViewModel> tarifs = new List<ViewModels.TarifViewModel> { };


            switch (this.AdminConfirmType)
            {
                
                case EvriLin.Model.Property.APIType.none:
                        // Reads InvertManualControl from a newly constructed Property, not from
                        // the instance passed to the constructor. The result is one manual-control
                        // entry.
                        EvriLin.Model.Property property = new EvriLin.Model.Property();
                        bool control = property.InvertManualControl;
                        tarifs.Add(new ViewModels.TarifViewModel("Ручное управление", "", control));
                    
                    break;

                case EvriLin.Model.Property.APIType.api_gizmo:
                    GizmoAPI gizmoAPIClient = new GizmoAPI(this.ShellIpAddress, this.ShellLogin, this.ShellPassword);
                    BraviBex.Model.ProductPagedList products = await gizmoAPIClient.GetAllProducts();

                    // Skips products flagged deleted, even though the request already asks the
                    // server to exclude them.
                    foreach (BraviBex.Model.Product product in products.data)
                    {
                        if (product.isDeleted == false)
                        {
                            tarifs.Add(new ViewModels.TarifViewModel(product.name, "", false));
                        }
                    }
                    break;

                case EvriLin.Model.Property.APIType.api_langame:
                    LanGameAPI lanGameAPIClient = new LanGameAPI(this.ShellIpAddress, this.ShellPassword);
                    List<BraviBex.Model.TariffsTypeGroupsResponse> langameProducts = await lanGameAPIClient.GetAllProducts();

                    foreach (BraviBex.Model.TariffsTypeGroupsResponse product in langameProducts)
                    {
                        // LanGame marks deletion with an integer flag, and only 0 counts as live.
                        if (product.is_deleted == 0)
                        {
                            tarifs.Add(new ViewModels.TarifViewModel(product.name, product.id.ToString(), false));
                        }
                    }
                    break;

                case EvriLin.Model.Property.APIType.api_asta:
                    MySqlExchange mySql = new MySqlExchange();
                    await mySql.Connect(ShellIpAddress, ShellLogin, ShellPassword, ShellDBName);
                    try
                    {
                        tarifs = await mySql.GetProductAll();
                    }
                    finally
                    {
                        await mySql.Disconnect();
                    }
                    break;
            }
            return tarifs;
        }
    }
}
