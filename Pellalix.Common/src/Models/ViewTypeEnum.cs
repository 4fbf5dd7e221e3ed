/*
 * Holds two enums, menu item icons and view types, both numbered in steps of ten. The icon names
 * are lowercase, so their ToString text is lowercase as well.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Pellalix.Common.Models
{
    public enum MenuItemIcon
    {
        about = 10,
        action = 20,
        add = 30,
        bookmarks = 40,
        camera = 50,
        cart = 60,
        compose = 70,
        contacts = 80,
        delete = 90,
        details = 100,
        downloads = 110,
        fastforward = 120,
        favorites = 130,
        featured = 140,
        globe = 150,
        history = 160,
        home = 170,
        info = 180,
        more = 190,
        mostrecent = 200,
        mostviewed = 210,
        organize = 220,
        pause = 230,
        play = 240,
        phone = 250,
        recents = 260,
        refresh = 270,
        /// <summary>
        /// Code 280 is skipped between refresh and reply.
        /// </summary>
        reply = 290,
        rewind = 300,
        search = 310,
        settings = 320,
        share = 330,
        sounds = 340,
        stop = 350,
        toprated = 360,
        trash = 370,
        volume = 380,
        wifi = 390,
    }

    /// <summary>
    /// The three view kinds are 10, 20 and 30, so a zero default matches none of them.
    /// </summary>
    public enum ViewTypeEnum
    {
        CameraFunction = 10,
        PellalixWebView = 20,
        ExternalWeb = 30,
    }
}
