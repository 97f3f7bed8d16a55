// The game's own kinds of ship that carry a gun or island unit (own code written from its users; init means none given).
public enum AAGunHost
{
    init = 0,
    FlightDeckShip = 1,
}
