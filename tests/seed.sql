-- Seed rows of the tests (the SQL Server stand-in runs this after the schema).
INSERT INTO AirEntry (CityElementID, Element, ElementValue, City, [Date]) VALUES
    (1, 'Temperature', 20, 'Leiria', '2017-10-12 10:05:00'),
    (1, 'Temperature', 23, 'Leiria', '2017-10-12 10:40:00'),
    (1, 'Temperature', 25, 'Leiria', '2017-10-12 11:15:00'),
    (4, 'Temperature', 28, 'Leiria', '2017-10-12 11:15:00'),
    (2, 'CO', 5, 'Leiria', '2017-10-12 10:10:00'),
    (3, 'Temperature', 30, 'Lisboa', '2017-10-12 10:30:00'),
    (1, 'Temperature', 18, 'Leiria', '2017-10-13 09:00:00');

INSERT INTO Alarms (CityElementID, Element, ElementValue, City, [Date], A_Element, A_ElementValue, A_City, A_Condition) VALUES
    (1, 'Temperature', 18, 'Leiria', '2017-10-13 09:00:00', 'Temperature', 19, 'Leiria', '<'),
    (1, 'Temperature', 23, 'Leiria', '2017-10-12 10:40:00', 'Temperature', 22, 'Leiria', '>'),
    (2, 'CO', 5, 'Leiria', '2017-10-12 10:10:00', 'CO', 4, 'Leiria', '>'),
    (3, 'Temperature', 30, 'Lisboa', '2017-10-12 10:30:00', 'Temperature', 28, 'Lisboa', '>'),
    (1, 'Temperature', 17, 'Leiria', '2017-11-05 08:00:00', 'Temperature', 19, 'Leiria', '<');

INSERT INTO UserEntry (UserID, Event, Temperature, City, [Date]) VALUES
    (7, 'Rain', 15.5, 'Leiria', '2017-10-12 08:00:00'),
    (8, 'Fog', 12.25, 'Lisboa', '2017-10-14 09:00:00'),
    (7, 'Snow', -1.5, 'Leiria', '2017-12-20 07:00:00');
