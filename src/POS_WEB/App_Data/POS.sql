create table POS_storedat (NO_STORE varchar(10) primary key, NM_STORE nvarchar(50));
create table POS_BUDGET (MsgId varchar(36) primary key, NO_STORE varchar(10), SALE_DATE datetime, SALE_AMT int, CREATE_ID nvarchar(50), CREATE_DT datetime);
create table POS_USER (USER_ID varchar(20) primary key, USER_NAME nvarchar(50), NO_STORE varchar(10), NO_STORE_HQ varchar(10));
create table POS_USERMENU (USER_ID varchar(20), MENU_ID varchar(50));
insert into POS_storedat values ('S001', '台北店'), ('S002', '台中店'), ('S003', '高雄店');
insert into POS_USER values ('store', '王店長', 'S002', ''), ('hq', '陳總部', '', 'HQ'), ('guest', '林訪客', 'S001', '');
insert into POS_USERMENU values ('store', 'STK_Estimated'), ('hq', 'STK_Estimated');
